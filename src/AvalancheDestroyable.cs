using UnityEngine;

/// <summary>
/// Root of an object that can be smashed (by a breaking collision, a jump pad...). Destroying it
/// plays the optional effect and returns the whole object to the pool. The player that caused
/// it may be null.
/// </summary>
public class AvalancheDestroyable : MonoBehaviour
{
	public GameObject destroyEffect;

	public void Destroy(Player player)
	{
		if (destroyEffect)
		{
			Pool.Spawn(destroyEffect, transform.position, transform.rotation);
		}

		Pool.Despawn(gameObject);
	}
}
