using UnityEngine;
using System;

/// <summary>
/// One item set shown as a sorted list of categories.
/// </summary>
[Serializable]
public class GUIElement_ShopItemSet : GUIElement_Base
{
	public GUIElementList categoryList;
	
	
	public override Vector2 SizeOffset
	{
		get { return categoryList.AccumulatedSizeOffset; }
	}
	
	public void Setup(ItemSet itemSet, Action<GUIElement_ShopItem> selectItemCallback, GUIButton.CustomNavigateDelegate onItemKeyCallback, GUIButton.FocusedDelegate onItemFocusedCallback)
	{
		categoryList.ClearElements();

		// For each item...
		foreach (var item in itemSet.items)
		{
			// Don't display unavailable items
			if (!item.IsAvailable)
			{
				continue;
			}
			
			// Add or find an existing category for the item
			var categoryDisplayName = string.IsNullOrEmpty(item.categoryDisplayName) ? itemSet.displayName : item.categoryDisplayName;
			// Categories are unique by name, subcategory, item requirement and rank requirement
			// together.
			var category = categoryList.FindElement<GUIElement_ShopItemSetCategory>(e => e.CategoryDisplayName == categoryDisplayName && 
																						  e.SubcategoryDisplayName == item.subcategoryDisplayName && 
																						  e.ItemRequirement == item.requirements.item && 
																						  e.RankRequirement == item.requirements.rank);
			if (!category)
			{
				category = categoryList.AddElement<GUIElement_ShopItemSetCategory>();
				// The element count at creation becomes its sort index, so ties keep first-seen
				// order.
				category.Setup(categoryDisplayName, item.subcategoryDisplayName, item.requirements.rank, item.requirements.item, categoryList.ElementCount, selectItemCallback, onItemKeyCallback, onItemFocusedCallback);
			}
			
			// Add the item to the category
			category.AddItem(item);
		}

		// Finish adding items to the categories
		for (int i = 0; i < categoryList.ElementCount; ++i)
		{
			var category = categoryList.GetElementAt<GUIElement_ShopItemSetCategory>(i);
			category.FinishAddingItems();
		}
		
		// Sort the categories
		categoryList.SortElements<GUIElement_ShopItemSetCategory>(CompareCategories);
		categoryList.UpdateElementPositions();
	}
	
	// Comparison is a bit convoluted...
	private int CompareCategories(GUIElement_ShopItemSetCategory a, GUIElement_ShopItemSetCategory b)
	{
		// If both are unlocked by default, then compare sort index
		if (a.RankRequirement == 0 && !a.ItemRequirement)
		{
			if (b.RankRequirement == 0 && !b.ItemRequirement)
			{
				return a.SortIndex.CompareTo(b.SortIndex);
			}
			
			return -1;
		}
		
		if (b.RankRequirement == 0 && !b.ItemRequirement)
		{
			return 1;
		}
		
		if (a.HasDiscountedItem)
		{
			if (!b.HasDiscountedItem)
			{
				return -1;
			}
				
			//If both have discounted items, sort by sort index
			return a.SortIndex.CompareTo(b.SortIndex);
		}
		else if(b.HasDiscountedItem)
		{
			return 1;
		}

		// Cosmetic item?
		if (a.ItemRequirement)
		{
			if (!b.ItemRequirement)
			{
				return -1;
			}
			
			// Both are cosmetic, so sort by sort index
			return a.SortIndex.CompareTo(b.SortIndex);
		}
		
		if (b.ItemRequirement)
		{
			return 1;
		}

		// Can we sort by rank?
		var rankCmp = a.RankRequirement.CompareTo(b.RankRequirement);
		if (rankCmp != 0)
		{
			return rankCmp;
		}

		// Sort subcategories
		if (string.IsNullOrEmpty(a.SubcategoryDisplayName))
		{
			if (!string.IsNullOrEmpty(b.SubcategoryDisplayName))
			{
				return -1;
			}
		}
		else if (string.IsNullOrEmpty(b.SubcategoryDisplayName))
		{
			return 1;
		}
		
		// Rank is the same so sort by sort index
		return a.SortIndex.CompareTo(b.SortIndex);
	}

	public GUIElement_ShopItem FindItemElement(Item item)
	{
		for (int i = 0; i < categoryList.ElementCount; ++i)
		{
			var category = categoryList.GetElementAt<GUIElement_ShopItemSetCategory>(i);
			var itemElement = category.itemList.FindElement<GUIElement_ShopItem>(e => e.Item == item);
			if (itemElement)
			{
				return itemElement;
			}
		}
		
		return null;
	}

	public void UpdateAllItemsAfterPurchase()
	{
		categoryList.ForEachElement<GUIElement_ShopItemSetCategory>(c => c.UpdateAllItemsAfterPurchase());
	}
}
