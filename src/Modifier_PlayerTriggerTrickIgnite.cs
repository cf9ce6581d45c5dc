using UnityEngine;

public class Modifier_PlayerTriggerTrickIgnite : Modifier_PlayerBase
{
	public string		stuntDescription;
	public string		interactionTriggerCategory	= "candycane";
	public FlamePowerup.Level ignitionLevel			= FlamePowerup.Level.Yellow;
	public int			stuntPoints					= 200;
		
	protected override void ApplyToPlayer(Player player)
	{
		InteractionTrigger.Passed += OnInteractionTriggerPassed;
	}
	
	protected override void RemoveFromPlayer(Player player)
	{
		InteractionTrigger.Passed -= OnInteractionTriggerPassed;
	}

	private void OnInteractionTriggerPassed(InteractionTrigger trigger, Player sourcePlayer)
	{
		// Only counts when the player is mid-trick while passing a trigger of the matching
		// category. The final flag is true unless the ignition level is None.
		if(sourcePlayer.CurrentTrick != null && trigger.category == interactionTriggerCategory)
		{
			sourcePlayer.Ignite(ignitionLevel);
			Singleton<StuntManager>.Instance.AddScore(stuntPoints, stuntDescription, 1, ignitionLevel != FlamePowerup.Level.None);
		}
	}
}
