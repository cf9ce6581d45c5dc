using System;

/// <summary>
/// Trigger that reports the player entering it under an effect category, for the effects and
/// challenges listening to OnPlayerTriggerEffect.
/// </summary>
public class EffectTrigger : PlayerTrigger
{
	public string effectCategory;

	public static Action<Player, EffectTrigger> OnPlayerTriggerEffect;

	protected override void OnPlayerTrigger(Player player)
	{
		if (OnPlayerTriggerEffect != null)
		{
			OnPlayerTriggerEffect(player, this);
		}
	}
}
