/*
 * When this object hits any collider without an Actor component, it spawns the optional break
 * effect at its transform and returns itself to the pool.
 */
using UnityEngine;

public class BreakOnImpact : MonoBehaviour
{
    public GameObject breakEffect;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider && !collision.collider.GetComponent<Actor>())
        {
            if (breakEffect)
            {
                TransformUtils.Instantiate(breakEffect, transform, false, true);
            }

            Pool.Despawn(gameObject);
        }
    }
}
