using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds every item set of the game and answers lookups by set, name and store product id.
/// Equipping goes through the sets, which keep the equipped item in the save game. Refreshing
/// the costs applies the discounts of the online config and of the store.
/// </summary>
public class ItemManager : MonoBehaviour
{
	public static ItemManager Instance;
	
	/// <summary>
	/// Raised when an item is equipped in its set.
	/// </summary>
	public static Action<Item> ItemEquipped;
	
	[Header("Items")]
	public ItemSet[] itemSets;
	
	private bool m_isLoaded;
	
	/// <summary>
	/// True once Load has run.
	/// </summary>
	public bool IsLoaded
	{
		get { return m_isLoaded; }
	}
	
	//------------------------------------------------------------------------------------------
	// Loading
	//------------------------------------------------------------------------------------------
	
	/// <summary>
	/// Initialises every item from the current save game. With unequipLockedItems, equipped
	/// items the save game no longer unlocks are replaced by their set's default.
	/// </summary>
	public void Load(bool unequipLockedItems)
	{
		foreach (ItemSet itemSet in itemSets)
		{
			foreach (Item item in itemSet.items)
			{
				item.Init();
			}
		}
		m_isLoaded = true;
		if (unequipLockedItems)
		{
			UnequipLockedItems();
		}
	}
	
	public void RefreshCurrentCosts()
	{
		foreach (ItemSet itemSet in itemSets)
		{
			foreach (Item item in itemSet.items)
			{
				item.RefreshCurrentCost();
			}
		}
	}
	
	/// <summary>
	/// Asks the store for the products of every store item, normal and discounted.
	/// </summary>
	public void LoadProductList()
	{
		List<string> productIds = new List<string>();
		foreach (ItemSet itemSet in itemSets)
		{
			foreach (Item item in itemSet.items)
			{
				Item_Product product = item as Item_Product;
				if (product)
				{
					AddProductId(productIds, product.productId);
					AddProductId(productIds, product.discountedProductId);
				}
			}
		}
		Singleton<StoreManager>.Instance.LoadProductList(productIds.ToArray());
	}
	
	private static void AddProductId(List<string> productIds, string productId)
	{
		if (!string.IsNullOrEmpty(productId) && !productIds.Contains(productId))
		{
			productIds.Add(productId);
		}
	}
	
	//------------------------------------------------------------------------------------------
	// Lookup
	//------------------------------------------------------------------------------------------
	
	public ItemSet GetItemSet(string itemSetName)
	{
		return Array.Find(itemSets, s => s.name == itemSetName);
	}
	
	/// <summary>
	/// The set holding the item, matched by name; null when no set holds it.
	/// </summary>
	public ItemSet GetItemSet(Item item)
	{
		return Array.Find(itemSets, s => Array.Exists(s.items, i => i.name == item.name));
	}
	
	/// <summary>
	/// The first item of that name in any set, or null.
	/// </summary>
	public Item GetItem(string itemName)
	{
		foreach (ItemSet itemSet in itemSets)
		{
			Item item = Array.Find(itemSet.items, i => i.name == itemName);
			if (item)
			{
				return item;
			}
		}
		return null;
	}
	
	public Item GetItem(string itemSetName, string itemName)
	{
		ItemSet itemSet = GetItemSet(itemSetName);
		if (itemSet == null)
		{
			return null;
		}
		return Array.Find(itemSet.items, i => i.name == itemName);
	}
	
	/// <summary>
	/// The store item sold under the product id, normal or discounted; null if none.
	/// </summary>
	public Item_Product FindProduct(string productId)
	{
		foreach (ItemSet itemSet in itemSets)
		{
			foreach (Item item in itemSet.items)
			{
				Item_Product product = item as Item_Product;
				if (product && (product.productId == productId || product.discountedProductId == productId))
				{
					return product;
				}
			}
		}
		return null;
	}
	
	//------------------------------------------------------------------------------------------
	// Equipping
	//------------------------------------------------------------------------------------------
	
	public bool IsItemEquipped(Item item)
	{
		ItemSet itemSet = GetItemSet(item);
		if (itemSet == null)
		{
			return false;
		}
		Item equippedItem = itemSet.EquippedItem;
		return equippedItem && equippedItem.name == item.name;
	}
	
	public void EquipItem(Item item)
	{
		ItemSet itemSet = GetItemSet(item);
		if (itemSet != null)
		{
			itemSet.EquipItem(item.name);
		}
	}
	
	/// <summary>
	/// Equips the unlocked items that require this one (such as the avatar that goes with a
	/// costume).
	/// </summary>
	public void EquipDependentItems(Item item)
	{
		foreach (ItemSet itemSet in itemSets)
		{
			if (!itemSet.canEquipItems)
			{
				continue;
			}
			foreach (Item dependentItem in itemSet.items)
			{
				if (dependentItem.requirements.item && dependentItem.requirements.item.name == item.name && dependentItem.Unlocked)
				{
					itemSet.EquipItem(dependentItem.name);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Puts the default item back in place of every equipped item that is not unlocked.
	/// </summary>
	public void UnequipLockedItems()
	{
		foreach (ItemSet itemSet in itemSets)
		{
			if (!itemSet.canEquipItems)
			{
				continue;
			}
			Item equippedItem = itemSet.EquippedItem;
			if (equippedItem && !equippedItem.Unlocked)
			{
				Item defaultItem = itemSet.DefaultItem;
				if (defaultItem)
				{
					itemSet.EquipItem(defaultItem.name);
				}
			}
		}
	}
	
	public void MarkEquippedItemsUsed()
	{
		foreach (ItemSet itemSet in itemSets)
		{
			Item equippedItem = itemSet.EquippedItem;
			if (equippedItem)
			{
				equippedItem.HasBeenUsed = true;
			}
		}
	}
	
	//------------------------------------------------------------------------------------------
	// Unity
	//------------------------------------------------------------------------------------------
	
	private void Awake()
	{
		Instance = this;
	}
}
