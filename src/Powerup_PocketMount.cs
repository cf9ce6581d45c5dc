/*
 * On enable, mounts the player on a player prefab loaded by name, keeping the player's position,
 * clamping the roll of their rotation, and adding speed so the forward speed reaches at least
 * minSpeed.
 */
using UnityEngine;

public class Powerup_PocketMount : Powerup
{
	public string playerReferenceName;
	public bool startIgnited				= false;

	public float minSpeed					= 10f;
	public float minPitch					= -60;
	public float maxPitch					= 60;


	private void OnEnable()
	{
		Player player = Player.Instance;

		// clamp pitch around z (180 is equal to -180)
		Vector3 angle = player.transform.eulerAngles;
		if (angle.z > 180)
		{
			// eulerAngles gives z from 0 to 360, so values above 180 are negative tilts; with
			// minPitch -60, a z of 250 is raised to 300.
			angle.z = Mathf.Max(angle.z, 360 + minPitch);
		}
		else
		{
			angle.z = Mathf.Min(angle.z, maxPitch);
		}
		angle.x = 0;
		angle.y = 0;
		Quaternion rotation = Quaternion.Euler(angle);

		// calculate velocity
		Vector2 velocity = Vector2.zero;
		if (minSpeed > 0)
		{
			Vector3 forward = rotation * Vector3.right;
			float speed = Vector3.Dot(forward, player.Actor.Velocity);

			if (speed < minSpeed)
			{
				// Only the shortfall is added, stored in x: a forward speed of 4 with minSpeed 10
				// gives 6.
				velocity.x = (minSpeed - speed);
			}
		}

		PlayerReference playerRef = AssetManager.LoadAsset<PlayerReference>("Players/" + playerReferenceName);
		if (playerRef)
		{
			player.Mount(playerRef.playerPrefab, player.transform.position, rotation, startIgnited, velocity);
			// The reference asset is unloaded right after mounting.
			AssetManager.UnloadAsset(playerRef);
		}
	}


	private void OnDestroy()
	{
	}

} // Powerup_PocketMount
