/// <summary>
/// Gives a number of coins.
/// </summary>
public class Reward_Coins : Reward
{
	[UnityEngine.Header("Coins")]
	public int coins;
	
	public override string AnalyticsDescription
	{
		get { return "coins_" + coins; }
	}
	
	public override void GiveToPlayer(string transactionId)
	{
		SaveGameManager.AddCoins(coins, transactionId);
	}
}
