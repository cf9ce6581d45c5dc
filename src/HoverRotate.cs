/*
 * Adds a sine wobble on each axis around the rotation captured at Start. The frequency and the
 * per-axis phase offsets are chosen at random on each enable. While the base startup factor is
 * below 1, the rotation is slerped from the rotation held at enable time toward the wobble.
 */
using UnityEngine;

// Hover that also rotates
public class HoverRotate : Hover
{
    public Vector3 rotateMagnitude = new Vector3( 30f, 0f, 0f );
	public float rotateFrequencyMin = 0.25f;
	public float rotateFrequencyMax = 0.5f;

	private Quaternion m_initialLocalRotation = new Quaternion();
	private Quaternion m_startupLocalRotation = new Quaternion();
	private Vector3 m_rotateOffset = new Vector3();
	private float m_rotateFrequency = 1f;

	protected override void Start()
	{
		base.Start();

		// Start runs once, so the wobble is always centred on this first rotation and not on the
		// rotation held at later enables.
		m_initialLocalRotation = transform.localRotation;
	}

	protected override void OnEnable()
	{
		m_rotateFrequency = UnityEngine.Random.Range( rotateFrequencyMin, rotateFrequencyMax );

		// Sin(t·π·f) has a period of 2/f. Offsets within ±1/f therefore span one full period,
		// giving each axis its own random phase. For example, f = 0.5 gives a 4 s period and
		// offsets in ±2 s.
		float rotateHalfFrequency = ( 1f / m_rotateFrequency );
		m_rotateOffset.x = UnityEngine.Random.Range( -rotateHalfFrequency, rotateHalfFrequency );
		m_rotateOffset.y = UnityEngine.Random.Range( -rotateHalfFrequency, rotateHalfFrequency );
		m_rotateOffset.z = UnityEngine.Random.Range( -rotateHalfFrequency, rotateHalfFrequency );

        // This rotation is the start point of the blend in LateUpdate.
        m_startupLocalRotation = transform.localRotation;

		base.OnEnable();
	}

	protected override void LateUpdate()
	{
		// The base class flag chooses real time or scaled game time for the wobble clock.
		float checkTime = this.useRealTime ? Time.realtimeSinceStartup : Time.time;
		Quaternion targetRotation = ( m_initialLocalRotation * Quaternion.Euler( 
			Mathf.Sin( ( checkTime + m_rotateOffset.x ) * Mathf.PI * m_rotateFrequency ) * rotateMagnitude.x * MagnitudeScale,
			Mathf.Sin( ( checkTime + m_rotateOffset.y ) * Mathf.PI * m_rotateFrequency ) * rotateMagnitude.y * MagnitudeScale,
			Mathf.Sin( ( checkTime + m_rotateOffset.z ) * Mathf.PI * m_rotateFrequency ) * rotateMagnitude.z * MagnitudeScale )
		);

		// A factor of 0 holds the enable-time rotation, and values near 1 approach the full
		// wobble.
		float startupFactor = StartupFactor;
		if( startupFactor < 1f )
		{
			transform.localRotation = Quaternion.Slerp( m_startupLocalRotation, targetRotation, startupFactor );
		}
		else
		{
			transform.localRotation = targetRotation;
		}

        // The base update runs after the rotation is set.
        base.LateUpdate();
	}
}
