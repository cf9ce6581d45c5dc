/*
 * While enabled, registers an axis-aligned world-space box with CollectableManager, centered at
 * the position plus offset and with the given size. The box is computed on enable, so moving the
 * object afterward does not move the region until it is re-enabled.
 */
using UnityEngine;

public class CollectableClearRegion : MonoBehaviour
{
    [Tooltip("Offset in world space for center of region (ignores rotation/scale)")]
    public Vector2 offset;

    [Tooltip("Size in world space of region (ignores rotation/scale)")]
    public Vector2 size;

    public Bounds WorldBounds
    {
        get
        {
            return m_worldBounds;
        }
    }

    private Bounds m_worldBounds;

    private void OnEnable()
    {
        Vector3 halfSize = size * 0.5f;
        Vector3 center = transform.position + (Vector3)offset;
        m_worldBounds.SetMinMax(center - halfSize, center + halfSize);

        Singleton<CollectableManager>.Instance.AddClearRegion(this);
    }

    private void OnDisable()
    {
        // The manager can already be gone when this is disabled, in which case removal is skipped.
        if (Singleton<CollectableManager>.Instance)
        {
            Singleton<CollectableManager>.Instance.RemoveClearRegion(this);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(transform.position + (Vector3)offset, size);
    }
}
