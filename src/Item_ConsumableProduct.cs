/// <summary>
/// Always unlocked and purchasable, so ownership never hides the price.
/// </summary>
public abstract class Item_ConsumableProduct : Item_Product
{
	public override bool Unlocked
	{
		get
		{
			return true; // consumables are unlocked from the start since they are consumed on purchase.
		}
	}

	public override bool Purchasable
	{
		get
		{
			return true; // consumables are always purchasable.
		}
	}
}
