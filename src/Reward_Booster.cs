/// <summary>
/// Gives a number of one booster at no coin cost.
/// </summary>
public class Reward_Booster : Reward
{
	[UnityEngine.Header("Booster")]
	public Item_Booster boosterItem;
	public int boosterCount = 1;
	
	public override string AnalyticsDescription
	{
		get { return boosterItem.name + "_" + boosterCount; }
	}
	
	public override void GiveToPlayer(string transactionId)
	{
		SaveGameManager.BuyItem(0, boosterItem.name, boosterCount, transactionId);
	}
}
