/*
 * Queues a spawn on the game layer that ignores the spawn limit, and gives the spawned object's
 * PowerupOwner the UID of the player who applied it.
 */
using UnityEngine;

public class Powerup_Obelisk : Powerup
{
	public SpawnParams spawnParams;


	private void OnEnable()
	{
	}

	
	public override void OnPowerupApplied(int ownerPlayer)
	{
		base.OnPowerupApplied(ownerPlayer);

		// Copied into a local so the callback, which may run later, uses the owner set at apply
		// time.
		int capturedOwnerPlayerUID = OwnerPlayerUID;
		SpawnManager.GetInstance(SpawnLayer.Game).QueueSpawn(spawnParams, SpawnManager.SpawnFlags.IgnoreSpawnLimit, 0, delegate (GameObject instance)
		{
			PowerupOwner powerupOwner = instance.GetComponent<PowerupOwner>();
			if (powerupOwner)
			{
				powerupOwner.OwnerPlayerUID = capturedOwnerPlayerUID;
			}
		});
	}


	private void OnDestroy()
	{
	}

} // Powerup_Obelisk
