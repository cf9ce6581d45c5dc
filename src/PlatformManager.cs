using UnityEngine;

/// <summary>
/// Root of the platform's managers (store, notifications, files), one prefab per platform named
/// by GameManager.platformManagerPrefab. It lives for the whole session.
/// </summary>
public class PlatformManager : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
