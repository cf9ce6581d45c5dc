using UnityEngine;

public class Modifier_PlayerAbortCollisionIgnite : Modifier_PlayerBase
{
	public string collisionCategory = "cloud";
	public FlamePowerup.Level minLevel = FlamePowerup.Level.Yellow;

#region Player Modifier functions
	/// <summary>
	/// The handler is static, so it fires for any player rather than only the one passed in.
	/// </summary>
	protected override void ApplyToPlayer(Player player)
	{
		Player.AbortedCollision -= OnAbortedCollision;
		Player.AbortedCollision += OnAbortedCollision;
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Player.AbortedCollision -= OnAbortedCollision;
	}
#endregion

	private void OnAbortedCollision(Player player, CollisionHandler collisionHandler)
	{
		if (collisionHandler.category == collisionCategory) {
			player.Ignite(minLevel);
		}
	}
}
