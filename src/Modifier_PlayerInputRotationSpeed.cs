using UnityEngine;

public class Modifier_PlayerInputRotationSpeed : Modifier_PlayerBase
{
	public float inputRotationSpeedToAdd = 90.0f;

	protected override void ApplyToPlayer(Player player)
	{
		Actor_Skier actor = player.Actor as Actor_Skier;
		// Min and max rotation speed both get the bonus, so the range keeps its width. With 90, a
		// range of 180 to 360 becomes 270 to 450.
		if(actor)
		{
			actor.airPhysics.minInputRotationSpeed.addCallback += ModifyInputRotationSpeed;
			actor.airPhysics.maxInputRotationSpeed.addCallback += ModifyInputRotationSpeed;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Actor_Skier actor = player.Actor as Actor_Skier;
		if(actor)
		{
			actor.airPhysics.minInputRotationSpeed.addCallback -= ModifyInputRotationSpeed;
			actor.airPhysics.maxInputRotationSpeed.addCallback -= ModifyInputRotationSpeed;
		}
	}

	private void ModifyInputRotationSpeed(ref float val)
	{
		val += inputRotationSpeedToAdd;
	}
}
