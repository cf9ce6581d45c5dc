/// <summary>
/// Reports that billing and restores are unsupported and that no product can be bought. Loading a
/// product list completes at once, and every purchase attempt fails with a fixed message.
/// </summary>
public class StoreManager_None : StoreManager
{
	public override bool IsBillingSupported { get { return false; } }
	public override bool IsRestoreTransactionsSupported { get { return false; } }

	public override bool GetProductFormattedCost(string productId, ref string cost, ref string currency) {
		return false;
	}

	public override bool CanPurchaseProduct(string productId) {
		return false;
	}

	public override void LoadProductList(string[] productIds) {
		HandleProductListLoaded();
	}

	public override void PurchaseProduct(Item_Product product) {
		HandlePurchaseProductFailed("IAP is not supported on this device");
	}
}
