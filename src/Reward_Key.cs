/// <summary>
/// A key that unlocks an item (for instance a mission) when given. The title is shown on the
/// gift screen.
/// </summary>
public class Reward_Key : Reward
{
	[UnityEngine.Header("Key")]
	public string title;
	public Item unlockedItem;
	
	public override string AnalyticsDescription
	{
		get { return "key_" + unlockedItem.name; }
	}
	
	public override void GiveToPlayer(string transactionId)
	{
		SaveGameManager.BuyItem(0, unlockedItem.name, 1, transactionId);
	}
}
