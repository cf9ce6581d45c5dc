using System;

/// <summary>
/// Trigger that starts a group of effects at once (low gravity, camera shake, disorientation)
/// through the listeners of PlayerTriggeredMultiEffect that match its category.
/// </summary>
public class MultiEffectTrigger : PlayerTrigger
{
	public string category;

	public static Action<Player, MultiEffectTrigger> PlayerTriggeredMultiEffect;

	protected override void OnPlayerTrigger(Player player)
	{
		if (PlayerTriggeredMultiEffect != null)
		{
			PlayerTriggeredMultiEffect(player, this);
		}
	}
}
