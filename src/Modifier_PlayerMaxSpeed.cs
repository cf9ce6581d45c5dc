using UnityEngine;

public class Modifier_PlayerMaxSpeed : Modifier_PlayerBase
{
	public float maxSpeedToAdd = 10.0f;

	protected override void ApplyToPlayer(Player player)
	{
		player.Actor.basePhysics.maxSpeed.addCallback += ModifyMaxSpeed;
	}

	protected override void RemoveFromPlayer(Player player)
	{
		player.Actor.basePhysics.maxSpeed.addCallback -= ModifyMaxSpeed;
	}

	/// <summary>
	/// A flat addition. With 10, a max speed of 25 becomes 35.
	/// </summary>
	private void ModifyMaxSpeed(ref float val)
	{
		val += maxSpeedToAdd;
	}
}
