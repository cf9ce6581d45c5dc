using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A named group of items of one kind ("costume", "equipment", "booster"...), held by the
/// ItemManager. In sets that can equip items one item is equipped at a time; its name is kept
/// in the save game. Owners (such as a location) can reference a set's bundles: the equipped
/// item's bundles in sets that equip, every item's bundles in the others.
/// </summary>
[Serializable]
public class ItemSet
{
	public const string EquippedItemKeyPrefix = "equipped_";
	
	public string name;
	/// <summary>
	/// The localisation term for the set, used as the shop category of items that give none.
	/// </summary>
	public string displayName;
	public bool canEquipItems;
	public Item[] items;
	
	private List<object> m_referenceOwners = new List<object>();
	private List<Bundle> m_referencedBundles = new List<Bundle>();
	
	private string EquippedItemKey
	{
		get { return EquippedItemKeyPrefix + name; }
	}
	
	/// <summary>
	/// The item equipped when none is saved: the first unlocked item of the set, or the first
	/// item when none is unlocked.
	/// </summary>
	public Item DefaultItem
	{
		get
		{
			foreach (Item item in items)
			{
				if (item.Unlocked)
				{
					return item;
				}
			}
			return items.Length > 0 ? items[0] : null;
		}
	}
	
	/// <summary>
	/// The saved equipped item, or the default item when none (or an unknown one) is saved. Null
	/// for sets that cannot equip items.
	/// </summary>
	public Item EquippedItem
	{
		get
		{
			if (!canEquipItems)
			{
				return null;
			}
			Item item = FindItem(SaveGameManager.GetString(EquippedItemKey, string.Empty));
			return item ? item : DefaultItem;
		}
	}
	
	/// <summary>
	/// Equips the named item of this set, moves the bundle references to it and raises
	/// ItemManager.ItemEquipped. Unknown names and sets that cannot equip are ignored.
	/// </summary>
	public void EquipItem(string itemName)
	{
		Item item = FindItem(itemName);
		if (!canEquipItems || !item)
		{
			return;
		}
		SaveGameManager.SetString(EquippedItemKey, item.name);
		UpdateReferences();
		if (ItemManager.ItemEquipped != null)
		{
			ItemManager.ItemEquipped(item);
		}
	}
	
	public void AddReference(object owner)
	{
		if (m_referenceOwners.Contains(owner))
		{
			return;
		}
		m_referenceOwners.Add(owner);
		if (m_referenceOwners.Count == 1)
		{
			UpdateReferences();
		}
		else
		{
			BundleManager.Instance.AddReference(m_referencedBundles, owner);
		}
	}
	
	public void RemoveReference(object owner)
	{
		if (!m_referenceOwners.Remove(owner))
		{
			return;
		}
		BundleManager.Instance.RemoveReference(m_referencedBundles, owner);
		if (m_referenceOwners.Count == 0)
		{
			m_referencedBundles = new List<Bundle>();
		}
	}
	
	private Item FindItem(string itemName)
	{
		return Array.Find(items, i => i.name == itemName);
	}
	
	/// <summary>
	/// Points every owner's references at the bundles the set needs now.
	/// </summary>
	private void UpdateReferences()
	{
		if (m_referenceOwners.Count == 0)
		{
			return;
		}
		List<Bundle> bundles = new List<Bundle>();
		if (canEquipItems)
		{
			Item equippedItem = EquippedItem;
			if (equippedItem && equippedItem.bundles != null)
			{
				bundles.AddRange(equippedItem.bundles);
			}
		}
		else
		{
			foreach (Item item in items)
			{
				if (item.bundles != null)
				{
					bundles.AddRange(item.bundles);
				}
			}
		}
		// Only the difference changes hands, so bundles both items share stay loaded.
		List<Bundle> removedBundles = m_referencedBundles.FindAll(b => !bundles.Contains(b));
		List<Bundle> addedBundles = bundles.FindAll(b => !m_referencedBundles.Contains(b));
		foreach (object owner in m_referenceOwners)
		{
			BundleManager.Instance.AddReference(addedBundles, owner);
			BundleManager.Instance.RemoveReference(removedBundles, owner);
		}
		m_referencedBundles = bundles;
	}
}
