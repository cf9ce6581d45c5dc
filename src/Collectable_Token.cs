using System;

/// <summary>
/// A token pickup, worth its count in tokens. Each collect is reported through Collected, which
/// the mission counts.
/// </summary>
public class Collectable_Token : Collectable
{
	public static Action<Collectable_Token> Collected;

	protected override void OnCollect(Player player)
	{
		if (Collected != null)
		{
			Collected(this);
		}
	}
}
