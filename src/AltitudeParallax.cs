/*
 * Moves this object's local Y opposite to the camera's smoothed altitude, easing toward the target
 * each frame, and snaps back to the origin when enabled or when a location loads.
 */
using UnityEngine;

public class AltitudeParallax : MonoBehaviour
{
	[Tooltip( "For every metre above ground, move the Y by this amount" )]
	public float movementRatio = 0.2f;
	public float filter = 2f;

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
		float altitude = MainCamera.Instance.GetSmoothedAltitude();
		Vector3 localPos = transform.localPosition;
		// For example, an altitude of 10 with a ratio of 0.2 targets a local Y of -2.
		localPos.y = Mathf.Lerp( localPos.y, altitude * -movementRatio, filter * Time.deltaTime );
		transform.localPosition = localPos;
	}

	private void Reset()
	{
		transform.localPosition = Vector3.zero;
	}
}
