using UnityEngine;

/// <summary>
/// Inspector tuning for the follow and threat camera presets. Lerp and filter rates are per second.
/// </summary>
public class CameraSettings : MonoBehaviour
{
	public float lookAheadDistance = 15f;
	public float lookAheadCollisionRadius = 0.5f;
	public float lookAheadTime = 1f;
	public int lookAheadSamples = 3;
	public float lookAheadHeightStartRatio = 0.5f;
	public float heightAboveFloorFilter = 4f;
	public float terrainHeightMin = 0f;
	public float terrainHeightMax = 50f;
	public LayerMask terrainHeightLayerMask = 0;

	public float threatCloseDistance = 20f;
	public float threatFarDistance = 100f;
	public float threatDistanceFilter = 4f;

	public FloatRange introDistanceTransition;

	public CameraTargetSettings loading;
	public CameraTargetSettings groundIntro;
	public CameraTargetSettings groundThreatClose;
	public CameraTargetSettings groundThreatFar;
	public CameraTargetSettings airIntro;
	public CameraTargetSettings airThreatClose;
	public CameraTargetSettings airThreatFar;
	public CameraTargetSettings threat;
}
