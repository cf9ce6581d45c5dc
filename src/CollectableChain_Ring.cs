/*
 * A chain of ringDivisions collectables around a single node that cannot be collected by touch.
 * The first player to enter the chain's own trigger makes all of them home in, and the trigger
 * flag resets on enable.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class CollectableChain_Ring : CollectableChain
{
    public int ringRadius;
    public int ringDivisions;

    public override int NodeCount
    {
        get
        {
            return 1;
        }
    }

    public override int ChainCount
    {
        get
        {
            return ringDivisions;
        }
    }

    private bool m_hasTriggered;

    public override void SpawnChain(CollectableManager.PositionNode[] positionNodes)
    {
        // Points are spaced evenly in angle, offset along the node normal by sine times ringRadius
        // and in z by cosine times radius. With 4 divisions, the normal offsets are 0, ringRadius,
        // 0 and -ringRadius.
        float increment = Mathf.PI * 2.0f / ringDivisions;
        Vector3 position = positionNodes[0].position;
        Vector3 normal = positionNodes[0].normal;

        for (int i = 0; i < ringDivisions; i++)
        {
            float amount = i * increment;
            Vector3 collectablePosition = position;

            collectablePosition += normal * Mathf.Sin(amount) * ringRadius;
            collectablePosition.z += Mathf.Cos(amount) * radius;

            Collectable collectable = Spawn(collectablePosition, Quaternion.identity);
            collectable.DisallowCollect = true;
        }
    }

    private void AttractAllToPlayer()
    {
        foreach (Collectable collectable in m_collectables)
        {
            collectable.AttractToPlayer();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        m_hasTriggered = false;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (m_hasTriggered)
        {
            return;
        }

        Player player = collider.GetComponent<Player>();

        if (player)
        {
            AttractAllToPlayer();

            m_hasTriggered = true;
        }
    }
}
