using UnityEngine;

public class Modifier_PlayerFlameMaxSpeed : Modifier_PlayerBase
{
	public float	yellowSpeedToAdd	= 5.0f;
	public float	redSpeedToAdd		= 10.0f;
	public float	blueSpeedToAdd		= 15.0f;

	protected override void ApplyToPlayer(Player player)
	{
		player.Actor.basePhysics.maxSpeed.addCallback += ModifyMaxSpeed;
	}

	protected override void RemoveFromPlayer(Player player)
	{
		player.Actor.basePhysics.maxSpeed.addCallback -= ModifyMaxSpeed;
	}

	/// <summary>
	/// Reads the ignition level from Player.Instance, not from the player this was applied to. With
	/// no level matched, max speed is left unchanged.
	/// </summary>
	private void ModifyMaxSpeed(ref float val)
	{
		switch(Player.Instance.IgnitionLevel)
		{
			case FlamePowerup.Level.Yellow:
			val += yellowSpeedToAdd;
			break;
			
		case FlamePowerup.Level.Red:
			val += redSpeedToAdd;
			break;
			
		case FlamePowerup.Level.Blue:
		// SuperBlue gets the same bonus as Blue.
		case FlamePowerup.Level.SuperBlue:
			val += blueSpeedToAdd;
			break;
		}
	}
}
