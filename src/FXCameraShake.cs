using UnityEngine;

/// <summary>
/// Shakes the main camera for as long as it is enabled, fading with distance from the camera when
/// a falloff distance is set.
/// </summary>
public class FXCameraShake : MonoBehaviour
{
	public float magnitude = 1.0f;
	[Tooltip("Length of each shake; one is started every frame, so the shake stops this long after the component does")]
	public float duration = 0.2f;
	[Tooltip("Distance from the camera at which the shake has faded out; 0 means no fade")]
	public float falloffDistance;

	private void Update()
	{
		if (!MainCamera.Instance)
		{
			return;
		}

		float strength = magnitude;

		if (falloffDistance > 0.0f)
		{
			float distance = Vector2.Distance(transform.position, MainCamera.Instance.transform.position);
			strength *= 1.0f - Mathf.Clamp01(distance / falloffDistance);
		}

		if (strength > 0.0f)
		{
			MainCamera.Instance.Shake(duration, strength);
		}
	}
}
