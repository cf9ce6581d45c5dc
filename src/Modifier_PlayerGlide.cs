using UnityEngine;

public class Modifier_PlayerGlide : Modifier_PlayerBase
{
	public float lateralDragToAdd = 20.0f;

	protected override void ApplyToPlayer(Player player)
	{
		Actor_Skier actor = player.Actor as Actor_Skier;
		// Only skier actors have air physics, so other actor types are skipped.
		if(actor)
		{
			// Both ends of the drag range get the same bonus, so the range is shifted and keeps
			// its width.
			actor.airPhysics.minLateralDrag.addCallback += ModifyLateralDrag;
			actor.airPhysics.maxLateralDrag.addCallback += ModifyLateralDrag;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Actor_Skier actor = player.Actor as Actor_Skier;
		if(actor)
		{
			actor.airPhysics.minLateralDrag.addCallback -= ModifyLateralDrag;
			actor.airPhysics.maxLateralDrag.addCallback -= ModifyLateralDrag;
		}
	}

	private void ModifyLateralDrag(ref float val)
	{
		val += lateralDragToAdd;
	}
}
