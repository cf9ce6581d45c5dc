/*
 * Queues count spawns of spawnParams on the game layer's spawn manager when enabled, skipping that
 * outside a mission.
 */
using UnityEngine;

public class SpawnSeed : MonoBehaviour
{
    public SpawnParams spawnParams;
    public SpawnManager.SpawnFlags spawnFlags;

    public int count;

    void OnEnable() {
        // dont seed if we are in mission editor
        if (!Mission.Instance) {
            return;
        }

        int offsetDist = 100;
        // An x of 350.7 floors to 350, giving 250.
        int distanceAhead = Mathf.FloorToInt(transform.position.x) - offsetDist;
        for (int i = 0; i < count; i++) {
            SpawnManager.GetInstance(SpawnLayer.Game).QueueSpawn(spawnParams, spawnFlags, distanceAhead);
        }
    }
}
