/*
 * Base for stunts that report scores to Manager and must define OnEnable and OnDisable.
 */
using UnityEngine;

public abstract class Stunt : MonoBehaviour
{
    public StuntManager Manager { get; set; }

    public virtual void OnReset()
    {
    }

    protected abstract void OnEnable();

    protected abstract void OnDisable();
}
