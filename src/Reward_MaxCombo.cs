/// <summary>
/// Raises the saved maximum combo. A value below the current maximum leaves it as it is.
/// </summary>
public class Reward_MaxCombo : Reward
{
	[UnityEngine.Header("Max combo")]
	public int maxCombo;
	
	public override string AnalyticsDescription
	{
		get { return "max_combo_" + maxCombo; }
	}
	
	public override void GiveToPlayer(string transactionId)
	{
		Singleton<StuntManager>.Instance.IncreaseMaxCombo(maxCombo);
	}
}
