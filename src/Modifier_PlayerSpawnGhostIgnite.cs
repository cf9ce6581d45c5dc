using UnityEngine;

public class Modifier_PlayerSpawnGhostIgnite : Modifier_PlayerBase
{
	public FlamePowerup.Level	minLevel = FlamePowerup.Level.Blue;

	protected override void OnEnable()
	{
		base.OnEnable();
		GhostBehaviour.GhostSpawned += OnGhostSpawned;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GhostBehaviour.GhostSpawned -= OnGhostSpawned;
	}

	/// <summary>
	/// Every ghost spawn ignites the current Player.Instance if this modifier targets it. The ghost
	/// itself is ignored.
	/// </summary>
	private void OnGhostSpawned(GhostBehaviour ghost)
	{
		Player player = Player.Instance;
		
		if(player && ShouldModifyPlayer(player))
		{
			player.Ignite(minLevel);
		}
	}
}
