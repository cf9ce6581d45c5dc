/*
 * Keeps the most recently enabled instance in a static field. Disabling clears it only if it is
 * still that instance, so a newer one stays registered.
 */
using UnityEngine;

// Singleton because we only have 1 backpack.
public class BackpackNode : MonoBehaviour
{
	private static BackpackNode s_instance = null;
	public static BackpackNode Instance { get { return s_instance; } }

    protected virtual void OnEnable()
    {
        s_instance = this;
    }

    protected virtual void OnDisable()
    {
        if( s_instance == this )
        {
            s_instance = null;
        }
    }
}
