/// <summary>
/// Game items representing an IAP of the store.
/// </summary>
public abstract class Item_Product : Item
{
	public string productId;
	public string discountedProductId;

    private string m_currentCostString;
    private string m_currentCurrencyString;

	public string CurrentProductId { get; private set; }
    public string CurrentCostString { get { return m_currentCostString; } }
    public string CurrentCurrencyString { get { return m_currentCurrencyString; } }
    public bool CanBePurchased { get; private set; }

	/// <summary>
	/// Owned once the save-game holds at least one of this item; the store's own state is not
	/// consulted here.
	/// </summary>
	public override bool Unlocked {
		get { return SaveGameManager.GetItem(name).Count > 0; }
	}

	public override bool IsGiftable {
		get { return false; }
	}

	/// <summary>
	/// The discount applies only while the store can also sell the discounted product, so the item
	/// never points at an unsellable id.
	/// </summary>
	protected override bool ShouldBeDiscounted () {
		if (base.ShouldBeDiscounted() &&
			Singleton<StoreManager>.Instance.CanPurchaseProduct(discountedProductId))
			return true;
		return false;
	}

    protected override void OnCurrentCostRefreshed () {
        // Picks the id to sell from the current discount state; the cost strings are refreshed
        // only when that id can be bought, otherwise they keep their previous values.
        CurrentProductId = IsDiscounted ? discountedProductId : productId;
        CanBePurchased = Singleton<StoreManager>.Instance.CanPurchaseProduct(CurrentProductId);
        if (CanBePurchased) {
            Singleton<StoreManager>.Instance.GetProductFormattedCost(
                CurrentProductId, ref m_currentCostString, ref m_currentCurrencyString);
        }
    }

    /// <summary>
    /// Consumes the product and updates the save-game accordingly.
    /// </summary>
	public abstract void OnPurchase (string transactionId);
}
