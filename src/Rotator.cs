/*
 * Spins about the local axis at speed degrees per second. By default it uses unscaled time, so it
 * keeps turning when the time scale is zero.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public Vector3 axis = new Vector3( 0f, 1f, 0f );
	public float speed = 90f;
	public bool useRealtime = true;

	private void Update()
	{
		float dt = useRealtime ? Time.unscaledDeltaTime : Time.deltaTime; 
        transform.rotation *= Quaternion.AngleAxis( speed * dt, axis );
	}
}
