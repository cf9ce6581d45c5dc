public class Item_TokenPack : Item_ConsumableProduct
{
	public int tokenCount = 10;

	/// <summary>
	/// The token count is passed as a parameter to the translated term, formatted with digit
	/// grouping.
	/// </summary>
	public override string Description {
		get { return GUIUtils.GetTermTranslation(description, tokenCount.ToString("N0")); }
	}

	/// <summary>
	/// The transaction id goes along with the tokens, and saving straight away persists the
	/// purchase.
	/// </summary>
	public override void OnPurchase (string transactionId) {
		SaveGameManager.AddTokens(tokenCount, transactionId);
		SaveGameManager.Save();
	}
}
