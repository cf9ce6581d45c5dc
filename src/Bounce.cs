/*
 * Bobs the object up and down around the local position it had when enabled. The offset is a sine
 * of real time since startup, so with a frequency of 1 a full cycle takes two seconds, and time
 * scale has no effect.
 */
using UnityEngine;

public class Bounce : MonoBehaviour
{
	public float bounceMagnitude = 1f;
	public float bounceFrequency = 1f;

	private Vector3 m_initialLocalPosition = new Vector3();
	
	protected virtual void OnEnable()
	{
		m_initialLocalPosition = transform.localPosition;
	}
	
	protected virtual void LateUpdate()
	{
		Vector3 newPos = new Vector3( 0f, Mathf.Sin( Time.realtimeSinceStartup * Mathf.PI * bounceFrequency ) * bounceMagnitude, 0f );
		transform.localPosition = m_initialLocalPosition + newPos;
	}
}
