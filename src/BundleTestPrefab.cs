/*
 * Component whose spawn parameters BundleTestManager uses for spawning its first prefab.
 */
using UnityEngine;

public class BundleTestPrefab : MonoBehaviour
{
    public SpawnParams spawnParams;
}
