/*
 * Gives the player a magnet backpack while any magnet powerup is live. All instances share one
 * backpack through a static count: it is spawned at the player's position, or at the origin with
 * no player, and despawned when the last instance is disabled.
 */
using UnityEngine;

public class Powerup_Magnet : Powerup
{
	private static int s_refCount				= 0;
	private static MagnetBackpack s_magnetBackpackInstance;
	public MagnetBackpack magnetBackpackPrefab;
	public float duration             = 5f;


	private void SpawnBackpack()
	{
		if (!s_magnetBackpackInstance)
		{
			Vector3 playerPos = Player.Instance ? Player.Instance.transform.position : Vector3.zero;
			s_magnetBackpackInstance = Pool.Spawn(magnetBackpackPrefab, playerPos, Quaternion.identity) as MagnetBackpack;
		}
	}


	private void Destroy()
	{
		Pool.Despawn(gameObject);
	}


	private void OnEnable()
	{
		++s_refCount;
		// Spawning is deferred through Invoke, and the null check in SpawnBackpack keeps
		// overlapping instances to a single backpack.
		Invoke("SpawnBackpack", 0f);
		Invoke("Destroy", duration);
	}


	private void OnDisable()
	{
		CancelInvoke();
		--s_refCount;
		if (s_refCount <= 0)
		{
			if (s_magnetBackpackInstance)
			{
				Pool.Despawn(s_magnetBackpackInstance);
				s_magnetBackpackInstance = null;
			}
		}
	}
}
