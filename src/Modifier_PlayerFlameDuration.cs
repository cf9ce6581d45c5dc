using UnityEngine;

public class Modifier_PlayerFlameDuration : Modifier_PlayerBase
{
	public FlamePowerup.Level level = FlamePowerup.Level.Yellow;
	public float durationToAdd = 1f;

#region Player Modifier functions
	protected override void ApplyToPlayer(Player player)
	{
		var flame = GetFlame(player);
		if (flame != null) {
			flame.duration.addCallback += ModifyDuration;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		var flame = GetFlame(player);
		if (flame != null) {
			flame.duration.addCallback -= ModifyDuration;
		}
	}
#endregion

	/// <summary>
	/// Levels not handled by the switch return null, so the modifier has no effect for them.
	/// </summary>
	private FlamePowerup.Flame GetFlame(Player player)
	{
		switch (level) {
		case FlamePowerup.Level.Yellow:
			return player.FlamePowerup.yellowFlame;
		case FlamePowerup.Level.Red:
			return player.FlamePowerup.redFlame;
		case FlamePowerup.Level.Blue:
			return player.FlamePowerup.blueFlame;
		case FlamePowerup.Level.SuperBlue:
			return player.FlamePowerup.superBlueFlame;
		}
		return null;
	}

	private void ModifyDuration(ref float val)
	{
		val += durationToAdd;
	}
}
