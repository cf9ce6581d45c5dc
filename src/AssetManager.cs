using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads assets by path through Resources. An asset loaded to be kept is cached, so asking for it
/// again gives the same object until it is unloaded.
/// </summary>
public static class AssetManager
{
	private static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

	/// <summary>
	/// keep caches the asset until UnloadAsset; without it the caller holds the only use.
	/// </summary>
	public static T LoadAsset<T>(string path, bool keep = false) where T : Object
	{
		Object cached;
		if (s_cache.TryGetValue(path, out cached) && cached)
		{
			return cached as T;
		}

		T asset = Resources.Load<T>(path);
		if (keep && asset)
		{
			s_cache[path] = asset;
		}
		return asset;
	}

	/// <summary>
	/// Releases an asset from LoadAsset. Prefabs (GameObjects and their components) stay with
	/// Resources; other assets are unloaded.
	/// </summary>
	public static void UnloadAsset(Object asset)
	{
		foreach (KeyValuePair<string, Object> entry in s_cache)
		{
			if (entry.Value == asset)
			{
				s_cache.Remove(entry.Key);
				break;
			}
		}

		if (!(asset is GameObject) && !(asset is Component))
		{
			Resources.UnloadAsset(asset);
		}
	}
}
