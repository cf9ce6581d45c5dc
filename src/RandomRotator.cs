/*
 * Picks a random rotation speed in degrees per second on each enable, then adds it to the local
 * Euler angles every frame.
 */
using UnityEngine;

public class RandomRotator : MonoBehaviour {

	public Vector3Range rotationVelocity = new Vector3Range( new Vector3( 0f, 0f, 90f ), new Vector3( 0f, 0f, 180f ) );

	private Vector3 m_rotationVelocity = new Vector3();

	private void OnEnable()
	{
		m_rotationVelocity = rotationVelocity.GetRandomValue();
	}
	
	void Update()
	{
		transform.localEulerAngles += m_rotationVelocity * Time.deltaTime;
	}
}
