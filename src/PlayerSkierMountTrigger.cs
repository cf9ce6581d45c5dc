using UnityEngine;

/// <summary>
/// A mount waiting on the slope (a vehicle, a sledge...) that a skier takes over by touching it.
/// Only a Player_Skier can mount it; the object is returned to the pool once mounted.
/// </summary>
public class PlayerSkierMountTrigger : PlayerTrigger
{
	public string mountCategory;
	public Player mountPrefab;

	protected override void OnPlayerTrigger(Player player)
	{
		if (!(player is Player_Skier) || !mountPrefab)
		{
			return;
		}

		Player mounted = player.Mount(mountPrefab, player.transform.position, player.transform.rotation, false, Vector2.zero, GetComponentInParent<Actor>());

		if (mounted)
		{
			Pool.Despawn(gameObject);
		}
	}
}
