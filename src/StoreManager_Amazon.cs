using UnityEngine;
using Prime31;

/// <summary>
/// Only adds a prefab field; store behaviour comes from StoreManager_None.
/// </summary>
public class StoreManager_Amazon : StoreManager_None {
	public GameObject pluginManagerPrefab;
}
