using UnityEngine;

public class Modifier_PlayerGroundAcceleration : Modifier_PlayerBase
{
	public float accelerationToAdd = 10.0f;

	protected override void ApplyToPlayer(Player player)
	{
		Actor_Skier actor = player.Actor as Actor_Skier;
		// Ground physics exists only on Actor_Skier, so other actors are left unmodified.
		if(actor)
		{
			actor.groundPhysics.acceleration.addCallback += ModifyGroundAcceleration;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Actor_Skier actor = player.Actor as Actor_Skier;
		if(actor)
		{
			actor.groundPhysics.acceleration.addCallback -= ModifyGroundAcceleration;
		}
	}

	private void ModifyGroundAcceleration(ref float val)
	{
		// Adds a flat amount. With 10, an acceleration of 30 becomes 40.
		val += accelerationToAdd;
	}
}
