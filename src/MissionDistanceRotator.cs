/*
 * Turns the local Euler angles in proportion to the mission's current distance, easing toward that
 * target. Angles reset to zero on enable and whenever a location loads.
 */
using UnityEngine;

public class MissionDistanceRotator : MonoBehaviour
{
	public Vector3 eulerAngleVelocityPerMetre = new Vector3( 0f, 1f, 0 );
	public float filter = 10f;

	private Vector3 m_lastEulerAngles = new Vector3();

	private void OnEnable()
	{
		Reset();
		Location.Loaded += Reset;
	}

	private void OnDisable()
	{
		Location.Loaded -= Reset;
	}

	private void LateUpdate()
	{
		if( Mission.Instance )
		{
			// The lerp works on raw Euler values, not wrapped angles. For example, 1 degree per
			// metre at 400 m targets a value of 400.
			m_lastEulerAngles = Vector3.Lerp( m_lastEulerAngles, eulerAngleVelocityPerMetre * (float)Mission.Instance.CurrentDistance, filter * Time.deltaTime );
			transform.localEulerAngles = m_lastEulerAngles;
		}
	}

	private void Reset()
	{
		transform.localEulerAngles = m_lastEulerAngles = Vector3.zero;
	}
}
