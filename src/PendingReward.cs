/// <summary>
/// A reward waiting to be shown and given, with the transaction it belongs to and the reason
/// shown with it.
/// </summary>
public class PendingReward
{
	public Reward reward;
	public string transactionId;
	public string reason;
}
