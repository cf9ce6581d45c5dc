using UnityEngine;

public class Modifier_PlayerGravity : Modifier_PlayerBase
{
	public float gravityMultiplier = 1.5f;

	protected override void ApplyToPlayer(Player player)
	{
		player.Actor.basePhysics.gravityScale.multiplyCallback += ModifyGravity;
	}

	protected override void RemoveFromPlayer(Player player)
	{
		player.Actor.basePhysics.gravityScale.multiplyCallback -= ModifyGravity;
	}

	/// <summary>
	/// Registered as a multiply callback, so it scales gravity: 1.5 turns a scale of 2 into 3.
	/// </summary>
	private void ModifyGravity(ref float val)
	{
		val *= gravityMultiplier;
	}
}
