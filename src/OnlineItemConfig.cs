using System.Collections;

/// <summary>
/// Server settings for one shop item, handed to Item.SetConfig. When present they decide the
/// item's discount instead of its own discount settings.
/// </summary>
public class OnlineItemConfig
{
	public bool discounted;
	public int discountCost;

	public OnlineItemConfig(Hashtable hashtable)
	{
		discounted = HashtableUtils.GetBool(hashtable, "discounted", false);
		discountCost = HashtableUtils.GetInt(hashtable, "discount_cost", 0);
	}
}
