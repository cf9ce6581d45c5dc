using UnityEngine;

public class Modifier_PlayerDismountIgnite : Modifier_PlayerBase
{
	public string[] dismountPlayerCategory;
	public FlamePowerup.Level ignitionLevel = FlamePowerup.Level.Blue;
	public Vector2 extraKickVelocity = Vector2.zero;

	protected override void OnEnable()
	{
		base.OnEnable();
		Player.Dismounted += OnDismounted;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.Dismounted -= OnDismounted;
	}

	private void OnDismounted(Player previousPlayer, Player player)
	{
		// The previous player's category must be listed, and the new player must pass the base
		// category filter.
		if (ListUtils.Contains(dismountPlayerCategory, previousPlayer.category) && ShouldModifyPlayer(player)) {
			player.Ignite(ignitionLevel);
			if (extraKickVelocity != Vector2.zero) {
				player.Actor.Velocity += extraKickVelocity;
			}
		}
	}
}
