/*
 * Holds occurrence, separation and rotation settings and passes itself to any Despawned handler
 * when OnDespawn runs.
 */
using UnityEngine;
using System;

public class SplineObject : MonoBehaviour
{
    public int occurances = 1;
    public FloatRange separation;
    public bool matchSplineRotation = true;
    public Vector3 randomRotationOffset;
    public Action<SplineObject> Despawned;

    private void OnDespawn() {
        if (Despawned != null) {
            Despawned(this);
        }
    }
}
