using UnityEngine;

public class Item_Collection : Item_NonConsumableProduct
{
	/******** Exposed ********/
	
	[HeaderAttribute("Collection")]
	
	/// <summary>
	/// The child items which belong in this collection
	/// </summary>
	public Item[] items;
	
	/// <summary>
	/// The name of the texture of the promotional image.
	/// </summary>
	public string promoImageName;
	
	/// <summary>
	/// Display the promo image at this index in its animation.
	/// </summary>
	public float promoImageIndex;
	
	/// <summary>
	/// The description for the collection.
	/// </summary>
	public string promoDescription;
	
	/******** State ********/
	
	private bool m_isCheckingItemUnlocks;

	/******** Properties ********/	

	/// <summary>
	/// Gets a value indicating whether this item is unlocked.
	/// </summary>
	/// <value><c>true</c> if unlocked; otherwise, <c>false</c>.</value>
	public override bool Unlocked
	{
		get
		{
			if (base.Unlocked)
			{
				return true;
			}
			
			// An item's Unlocked checks its collections, which would check the items again. While
			// a check is running, re-entry returns false to stop infinite recursion.
			if (!m_isCheckingItemUnlocks)
			{
				m_isCheckingItemUnlocks = true;
				// Every item must be unlocked. An empty items array gives 0 == 0, so the
				// collection is unlocked.
				bool allItemsUnlocked = CountUnlockedItems() == items.Length;
				m_isCheckingItemUnlocks = false;
				return allItemsUnlocked;
			}
			
			return false;
		}
	}
	
	public int CountUnlockedItems()
	{
		int unlockedItems = 0;
		for (int i = 0; i < items.Length; ++i)
		{
			if (items[i].Unlocked)
			{
				++unlockedItems;
			}
		}

		return unlockedItems;
	}
		
	/******** Methods ********/
	
	public override void OnPurchase(string transactionId)
	{
		base.OnPurchase(transactionId);
	}

	/// <summary>
	/// Checks each item
	/// </summary>
	public void ValidateItemCollections()
	{
		foreach (Item item in items)
		{
			// Boosters are skipped because their Unlocked is always true and they are never tied
			// to collections.
			if (item is Item_Booster)
			{
				continue; // ignore boosters
			}
			
			if (item.collections != null && !ListUtils.Contains(item.collections, this))
			{
			}
		}
	}
}
