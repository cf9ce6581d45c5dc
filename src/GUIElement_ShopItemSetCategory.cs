using UnityEngine;
using System;

/// <summary>
/// One category of an item set in the shop: a heading and the list of its items. Categories are
/// told apart by name, subcategory, item requirement and rank requirement.
/// </summary>
public class GUIElement_ShopItemSetCategory : GUIElement_Base
{
	public UILabel categoryLabel;
	public UILabel subcategoryLabel;
	public GUIElementList itemList;

	private Action<GUIElement_ShopItem> m_selectItemCallback;
	private GUIButton.CustomNavigateDelegate m_onItemKeyCallback;
	private GUIButton.FocusedDelegate m_onItemFocusedCallback;

	public string CategoryDisplayName { get; private set; }
	public string SubcategoryDisplayName { get; private set; }
	public Item ItemRequirement { get; private set; }
	public int RankRequirement { get; private set; }
	public int SortIndex { get; private set; }

	public bool HasDiscountedItem
	{
		get { return itemList.FindElement<GUIElement_ShopItem>(e => e.Item.IsDiscounted) != null; }
	}

	public override Vector2 SizeOffset
	{
		get { return itemList.AccumulatedSizeOffset; }
	}

	public void Setup(string category, string subcategory, int rank, Item requirement, int sortIndex, Action<GUIElement_ShopItem> selectItemCallback, GUIButton.CustomNavigateDelegate onItemKeyCallback, GUIButton.FocusedDelegate onItemFocusedCallback)
	{
		CategoryDisplayName = category;
		SubcategoryDisplayName = subcategory;
		RankRequirement = rank;
		ItemRequirement = requirement;
		SortIndex = sortIndex;
		m_selectItemCallback = selectItemCallback;
		m_onItemKeyCallback = onItemKeyCallback;
		m_onItemFocusedCallback = onItemFocusedCallback;

		// Clears the items of an earlier Setup, so the element can be reused for another category.
		itemList.ClearElements();
		GUIUtils.SetTerm(categoryLabel, category);
		// The subcategory label is hidden, not only blanked, when there is no subcategory.
		subcategoryLabel.gameObject.SetActive(!string.IsNullOrEmpty(subcategory));
		if (!string.IsNullOrEmpty(subcategory))
		{
			GUIUtils.SetTerm(subcategoryLabel, subcategory);
		}
	}

	public void AddItem(Item item)
	{
		GUIElement_ShopItem element = itemList.AddElement<GUIElement_ShopItem>();
		element.Item = item;
		// Numbers items by the list's count taken after adding, so they sort in the order they
		// were added.
		element.SortIndex = itemList.ElementCount;
		// Each lambda captures its own element, so every button reports its own item. Assigning
		// with = replaces any handler already on the button.
		element.button.Clicked = b => m_selectItemCallback(element);
		element.button.CustomNavigate = m_onItemKeyCallback;
		element.button.Focused = m_onItemFocusedCallback;
	}

	public void FinishAddingItems()
	{
		// AddItem does no layout, so call this once after the last item.
		itemList.UpdateElementPositions();
	}

	public void UpdateAllItemsAfterPurchase()
	{
		itemList.ForEachElement<GUIElement_ShopItem>(e => e.UpdateAfterPurchase());
	}
}
