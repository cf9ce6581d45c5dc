using System;

/// <summary>
/// A coin pickup. Each collect is reported through Collected, which the mission counts.
/// </summary>
public class Collectable_Coin : Collectable
{
	/// <summary>
	/// Coins this pickup is worth.
	/// </summary>
	public int coinCount = 1;

	public static Action<Collectable_Coin> Collected;

	protected override void OnCollect(Player player)
	{
		if (Collected != null)
		{
			Collected(this);
		}
	}
}
