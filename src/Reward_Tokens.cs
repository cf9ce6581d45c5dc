/// <summary>
/// Gives a number of tokens.
/// </summary>
public class Reward_Tokens : Reward
{
	[UnityEngine.Header("Tokens")]
	public int tokens;
	
	public override string AnalyticsDescription
	{
		get { return "tokens_" + tokens; }
	}
	
	public override void GiveToPlayer(string transactionId)
	{
		SaveGameManager.AddTokens(tokens, transactionId);
	}
}
