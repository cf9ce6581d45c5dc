/*
 * Holds a static coin multiplier that is 2 while this product is unlocked and 1 otherwise,
 * refreshed on Init and on purchase.
 */
using UnityEngine;

public class Item_CoinDoubler : Item_NonConsumableProduct
{
	private static int s_coinMultiplier = 1;
	
	public static int CoinMultiplier
	{
		get { return s_coinMultiplier; }
	}
	
	public override void Init()
	{
		base.Init();
		UpdateMultiplier();
	}
	
	public override void OnPurchase(string transactionId)
	{
		base.OnPurchase(transactionId);
		UpdateMultiplier();
	}
	
	private void UpdateMultiplier()
	{
		s_coinMultiplier = Unlocked ? 2 : 1;
	}
}
