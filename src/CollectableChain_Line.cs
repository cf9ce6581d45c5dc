/*
 * A chain that spawns one collectable on each of lineCount nodes, optionally turned so its up axis
 * follows the node's normal.
 */
using UnityEngine;

public class CollectableChain_Line : CollectableChain
{
    public int lineCount;

    public override int NodeCount
    {
        get
        {
            return lineCount;
        }
    }

    public override int ChainCount
    {
        get
        {
            return lineCount;
        }
    }

    public override void SpawnChain(CollectableManager.PositionNode[] positionNodes)
    {
        // positionNodes must hold at least lineCount entries.
        for (int i = 0; i < lineCount; i++)
        {
            Quaternion rotation = spawnSettings.matchSpawnDirection ? GeometryUtils.QuaternionFromUp(positionNodes[i].normal) : Quaternion.identity;
            Spawn(positionNodes[i].position, rotation);
        }
    }
}
