/*
 * A consumable coin product whose purchase credits coins, saves, and raises the coins-purchased
 * event.
 */
using UnityEngine;
using System;


public class Item_CoinPack : Item_ConsumableProduct
{
	public static Action<int> CoinsPurchased;

	public int coinCount = 10000;
	public int freemiumCoinCount = 5000;
	
	public int CoinCount
	{
		get
		{
			// Returns freemiumCoinCount; coinCount is not read here.
			return freemiumCoinCount;
		}
	}
	
	public override string Description
	{
		get
		{
			return GUIUtils.GetTermTranslation(description, CoinCount.ToString("N0"));
		}
	}
	
	public override void OnPurchase(string transactionId)
	{
		SaveGameManager.AddCoins(CoinCount, transactionId);
		// Saves right after crediting so the granted coins are stored.
		SaveGameManager.Save();
		if (CoinsPurchased != null)
		{
			CoinsPurchased(CoinCount);
		}
	}
}
