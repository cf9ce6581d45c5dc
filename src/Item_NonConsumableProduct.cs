/// <summary>
/// Bought once and then owned: restorable, and purchasable only while locked.
/// </summary>
public abstract class Item_NonConsumableProduct : Item_Product
{
	public override bool Unlocked
	{
		get
		{
			return base.Unlocked; // or returns whether the item has been purchased.
		}
	}

	public override bool AllowRestoreTransactions
	{
		get
		{
			return true; // non consumables can be restored in case of data loss
		}
	}

	public override bool Purchasable
	{
		get
		{
			return !Unlocked; // nonconsumables can only be purchased if they are locked.
		}
	}

	public override void OnPurchase(string transactionId)
	{
		SaveGameManager.BuyItem(0, name, 1, transactionId); // gift non-consumables have no associated cost in the shop
		// Persisted immediately after the grant rather than at a later save.
		SaveGameManager.Save();
	}
}
