using UnityEngine;

public class Modifier_PlayerBurnImmunity : Modifier_PlayerBase
{
#region Player Modifier functions
	/// <summary>
	/// Modifies the actor's burn settings rather than the player's own settings.
	/// </summary>
	protected override void ApplyToPlayer(Player player)
	{
		player.Actor.burnSettings.immuneToBurn.callback += ModifyImmuneToBurn;
	}

	protected override void RemoveFromPlayer(Player player)
	{
		player.Actor.burnSettings.immuneToBurn.callback -= ModifyImmuneToBurn;
	}
#endregion

	private void ModifyImmuneToBurn(ref bool val)
	{
		val = true;
	}
}
