/*
 * On each enable, with probability spawnChance, lays prefab.NodeCount nodes along this transform's
 * right axis, spaced by prefab.radius and with this transform's up as their normal. It then hands
 * them to CollectableManager.ManualSpawnChain. The spawn is deferred through Invoke, and
 * CancelInvoke on disable drops a pending one.
 */
using UnityEngine;

public class CollectableChainSpawner : MonoBehaviour
{
    public CollectableChain prefab;
    public float spawnChance = 0.5f;
    
    private CollectableManager.PositionNode[] m_positionNodes;
    private Coroutine m_spawnCoroutine;

    private void SpawnCollectables()
    {
        for (int i = 0; i < prefab.NodeCount; i++)
        {
            // Node i sits i radii along the axis: with radius 2 and three nodes, at 0, 2 and 4.
            Vector3 position = transform.position + transform.right * (i * prefab.radius);
            m_positionNodes[i].position = position;
            m_positionNodes[i].normal = transform.up;
            m_positionNodes[i].heightAboveGround = 0.0f;
        }

        Singleton<CollectableManager>.Instance.ManualSpawnChain(prefab, m_positionNodes);
    }

    private void Awake()
    {
        // The node buffer is sized once from the prefab and reused on every spawn.
        m_positionNodes = new CollectableManager.PositionNode[prefab.NodeCount];
    }

    private void OnEnable()
    {
        if (prefab && Random.value <= spawnChance)
        {
            Invoke("SpawnCollectables", 0.0f);
        }
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    private void OnDrawGizmosSelected()
    {
        if (prefab)
        {
            Gizmos.color = Color.yellow;
            float length = prefab.NodeCount * prefab.radius;
            Gizmos.DrawLine(transform.position, transform.position + transform.right * length);

            for (int i = 0; i < prefab.NodeCount; i++)
            {
                Vector3 position = transform.position + transform.right * (i * prefab.radius);

                Gizmos.DrawWireSphere(position, prefab.radius);
                Gizmos.DrawSphere(position, prefab.radius * 0.25f);
            }
        }
    }
}
