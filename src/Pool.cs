using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Reuses instances of prefabs. Despawned instances are deactivated and kept for the next Spawn of
/// the same prefab. Every object in a spawned instance is sent OnSpawn when it is spawned and
/// OnDespawn when it is despawned, so pooled components can reset themselves. Despawning an object
/// the pool did not spawn destroys it.
/// </summary>
public static class Pool
{
	/// <summary>
	/// How many instances of a prefab a location expects to use at once.
	/// </summary>
	[Serializable]
	public class Preallocation
	{
		public GameObject prefab;
		public int count;
	}

	//------------------------------------------------------------------------------------------

	private static Dictionary<GameObject, List<GameObject>> s_despawned = new Dictionary<GameObject, List<GameObject>>();
	private static Dictionary<GameObject, GameObject> s_prefabOfInstance = new Dictionary<GameObject, GameObject>();

	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Returns an active instance of the prefab at the given place, reusing a despawned one if any.
	/// </summary>
	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObject instance = null;

		List<GameObject> despawned;
		if (s_despawned.TryGetValue(prefab, out despawned))
		{
			// Instances destroyed while despawned (with a parent, say) are dropped.
			while (instance == null && despawned.Count > 0)
			{
				GameObject candidate = despawned[despawned.Count - 1];
				despawned.RemoveAt(despawned.Count - 1);
				if (candidate)
				{
					instance = candidate;
				}
				else
				{
					s_prefabOfInstance.Remove(candidate);
				}
			}
		}

		if (instance != null)
		{
			instance.transform.position = position;
			instance.transform.rotation = rotation;
			instance.SetActive(true);
		}
		else
		{
			instance = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
			s_prefabOfInstance[instance] = prefab;
		}

		instance.BroadcastMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
		return instance;
	}

	public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
	{
		return Spawn(prefab.gameObject, position, rotation).GetComponent<T>();
	}

	/// <summary>
	/// Deactivates a spawned instance and keeps it for reuse; destroys anything else.
	/// </summary>
	public static void Despawn(GameObject instance)
	{
		GameObject prefab;
		if (!s_prefabOfInstance.TryGetValue(instance, out prefab))
		{
			UnityEngine.Object.Destroy(instance);
			return;
		}

		List<GameObject> despawned;
		if (!s_despawned.TryGetValue(prefab, out despawned))
		{
			despawned = new List<GameObject>();
			s_despawned.Add(prefab, despawned);
		}

		// Already back in the pool.
		if (despawned.Contains(instance))
		{
			return;
		}

		instance.BroadcastMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
		instance.SetActive(false);
		despawned.Add(instance);
	}

	public static void Despawn(Component instance)
	{
		Despawn(instance.gameObject);
	}
}
