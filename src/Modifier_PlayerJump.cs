using UnityEngine;

public class Modifier_PlayerJump : Modifier_PlayerBase
{
	public float jumpImpulseToAdd	= 20.0f;

	protected override void ApplyToPlayer(Player player)
	{
		Actor_Skier actor = player.Actor as Actor_Skier;
		// Adds the same impulse to both ends of the jump range. With 20, a range of 10 to 30
		// becomes 30 to 50.
		if(actor)
		{
			actor.minJumpImpulse.addCallback += ModifyJumpImpulse;
			actor.maxJumpImpulse.addCallback += ModifyJumpImpulse;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Actor_Skier actor = player.Actor as Actor_Skier;
		if(actor)
		{
			actor.minJumpImpulse.addCallback -= ModifyJumpImpulse;
			actor.maxJumpImpulse.addCallback -= ModifyJumpImpulse;
		}
	}

	private void ModifyJumpImpulse(ref float val)
	{
		val += jumpImpulseToAdd;
	}
}
