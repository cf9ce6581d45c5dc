using UnityEngine;

public class Modifier_PlayerBurnIgnite : Modifier_PlayerBase
{
#region Player Modifier functions
	protected override void ApplyToPlayer(Player player)
	{
		player.burnSettings.igniteOnBurn.callback += ModifyIgniteOnBurn;
	}

	protected override void RemoveFromPlayer(Player player)
	{
		player.burnSettings.igniteOnBurn.callback -= ModifyIgniteOnBurn;
	}
#endregion

	private void ModifyIgniteOnBurn(ref bool val)
	{
		val = true;
	}
}
