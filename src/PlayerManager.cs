using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns, replaces and removes the players, one per PlayerType; the local human is
/// Player.Instance. Listeners hear of each player added (with the one it replaced, if any) and
/// removed.
/// </summary>
public static class PlayerManager
{
	public enum PlayerType
	{
		Human_Local
	}

	public static event Action<Player, Player> PlayerAdded;
	public static event Action<Player> PlayerRemoved;

	private static Dictionary<PlayerType, Player> s_players = new Dictionary<PlayerType, Player>();

	/// <summary>
	/// Spawns a player of the given type, removing the one it had before.
	/// </summary>
	public static Player SpawnPlayer(Player prefab, PlayerType playerType, Vector3 position, Quaternion rotation)
	{
		RemovePlayer(playerType);

		return AddPlayer(prefab, playerType, position, rotation, Vector2.zero, FlamePowerup.Level.None, null, null);
	}

	public static void RemovePlayer(PlayerType playerType)
	{
		Player player;
		if (!s_players.TryGetValue(playerType, out player))
		{
			return;
		}

		s_players.Remove(playerType);

		if (playerType == PlayerType.Human_Local)
		{
			Player.Instance = null;
		}

		if (player)
		{
			player.OnRemoved();

			if (PlayerRemoved != null)
			{
				PlayerRemoved(player);
			}

			UnityEngine.Object.Destroy(player.gameObject);
		}
	}

	/// <summary>
	/// Puts a player from the prefab in the current one's place (same type), moving at the given
	/// velocity and ignited at the given level. A flame at the current player's level burns on
	/// with the time it had left.
	/// </summary>
	public static Player ReplacePlayer(Player current, Player prefab, Vector3 position, Quaternion rotation, Vector2 velocity, FlamePowerup.Level ignitionLevel)
	{
		PlayerType playerType = current.Type;

		RemovePlayer(playerType);

		FlamePowerup flame = (ignitionLevel != FlamePowerup.Level.None && ignitionLevel == current.IgnitionLevel) ? current.FlamePowerup : null;
		return AddPlayer(prefab, playerType, position, rotation, velocity, flame != null ? FlamePowerup.Level.None : ignitionLevel, current, flame);
	}

	private static Player AddPlayer(Player prefab, PlayerType playerType, Vector3 position, Quaternion rotation, Vector2 velocity, FlamePowerup.Level ignitionLevel, Player previous, FlamePowerup flame)
	{
		Player player = UnityEngine.Object.Instantiate(prefab, position, rotation);
		player.OnSpawned(playerType, prefab);

		if (player.Actor)
		{
			player.Actor.Velocity = velocity;
		}
		if (flame != null)
		{
			player.FlamePowerup.Continue(flame);
		}
		else if (ignitionLevel != FlamePowerup.Level.None)
		{
			player.Ignite(ignitionLevel);
		}

		s_players[playerType] = player;

		if (playerType == PlayerType.Human_Local)
		{
			Player.Instance = player;
		}

		if (PlayerAdded != null)
		{
			PlayerAdded(player, previous);
		}
		return player;
	}
}
