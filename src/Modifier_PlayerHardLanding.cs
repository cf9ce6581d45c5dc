using UnityEngine;

public class Modifier_PlayerHardLanding : Modifier_PlayerBase
{
	public float speedToAdd = 10.0f;

	protected override void ApplyToPlayer(Player player)
	{
		Player_Skier player_skier = player as Player_Skier;
		// Hard landing settings exist only on Player_Skier, so apply and remove do nothing for
		// other player types.
		if(player_skier)
		{
			player_skier.hardLandingSettings.speed.addCallback += ModifySpeed;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Player_Skier player_skier = player as Player_Skier;
		if(player_skier)
		{
			player_skier.hardLandingSettings.speed.addCallback -= ModifySpeed;
		}
	}

	private void ModifySpeed(ref float val)
	{
		val += speedToAdd;
	}
}
