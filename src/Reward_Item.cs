using System.Collections.Generic;

/// <summary>
/// Gives one item (costume, equipment, collection...). Usually added at runtime, so the model
/// and bundles shown are the item's own.
/// </summary>
public class Reward_Item : Reward
{
	public Item Item { get; set; }
	
	public override GUIModel Model
	{
		get { return Item.model; }
	}
	
	public override List<Bundle> Bundles
	{
		get { return Item.bundles; }
	}
	
	public override string AnalyticsDescription
	{
		get { return Item.name; }
	}
	
	/// <summary>
	/// Products go through their own purchase handling (a collection unlocks its items, a coin
	/// pack adds coins); any other item is added to the save game at no cost.
	/// </summary>
	public override void GiveToPlayer(string transactionId)
	{
		Item_Product product = Item as Item_Product;
		if (product)
		{
			product.OnPurchase(transactionId);
		}
		else
		{
			SaveGameManager.BuyItem(0, Item.name, 1, transactionId);
		}
	}
}
