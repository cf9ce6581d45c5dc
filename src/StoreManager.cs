using System;
using UnityEngine;

/// <summary>
/// Base of the platform stores selling the game's products (Item_Product). Platforms answer the
/// product questions and report back through the Handle* methods, which raise the events.
/// Whether the player has ever bought anything is kept across sessions (ads stop for buyers).
/// </summary>
public abstract class StoreManager : Singleton<StoreManager>
{
	public const string HasPurchasedKey = "store_has_purchased";

	/// <summary>
	/// The game's page in the platform's store; empty when there is none to open.
	/// </summary>
	[Header("Store page")]
	public string storeUrl;

	public event Action<string, string> OnPurchaseProductSucceeded;
	public event Action<string> OnPurchaseProductFailed;
	public event Action OnRestoreTransactionsSucceeded;
	public event Action<string> OnRestoreTransactionsFailed;

	public abstract bool IsBillingSupported { get; }
	public abstract bool IsRestoreTransactionsSupported { get; }

	public abstract bool GetProductFormattedCost(string productId, ref string cost, ref string currency);
	public abstract bool CanPurchaseProduct(string productId);
	public abstract void LoadProductList(string[] productIds);
	public abstract void PurchaseProduct(Item_Product product);

	public bool HasPurchased
	{
		get { return PlayerPrefs.GetInt(HasPurchasedKey, 0) != 0; }
	}

	public bool CanOpenStore
	{
		get { return !string.IsNullOrEmpty(storeUrl); }
	}

	public void OpenStore()
	{
		if (CanOpenStore)
			Application.OpenURL(storeUrl);
	}

	/// <summary>
	/// Platforms without restoring answer with a failure.
	/// </summary>
	public virtual void RestoreTransactions()
	{
		HandleRestoreTransactionsFailed("Restoring purchases is not supported on this device");
	}

	//--------------------------------------------------------------------------------
	// Platform results
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Prices are known now, so the items' costs are refreshed.
	/// </summary>
	protected void HandleProductListLoaded()
	{
		if (ItemManager.Instance)
			ItemManager.Instance.RefreshCurrentCosts();
	}

	protected void HandlePurchaseProductSucceeded(string productId, string transactionId)
	{
		PlayerPrefs.SetInt(HasPurchasedKey, 1);

		if (OnPurchaseProductSucceeded != null)
			OnPurchaseProductSucceeded(productId, transactionId);
	}

	protected void HandlePurchaseProductFailed(string reason)
	{
		if (OnPurchaseProductFailed != null)
			OnPurchaseProductFailed(reason);
	}

	protected void HandleRestoreTransactionsSucceeded()
	{
		if (OnRestoreTransactionsSucceeded != null)
			OnRestoreTransactionsSucceeded();
	}

	protected void HandleRestoreTransactionsFailed(string reason)
	{
		if (OnRestoreTransactionsFailed != null)
			OnRestoreTransactionsFailed(reason);
	}
}
