using UnityEngine;

/// <summary>
/// The location's sky, drawn by its own camera before the main one. It stays centred on the main
/// camera and turns with it, so the sky never comes nearer.
/// </summary>
public class SkyDome : Singleton<SkyDome>
{
	public Camera skyCamera;
	[Tooltip("Height above the dome's centre of the ground plane that background objects not following the terrain stand on")]
	public float groundPlaneOffset;

	private void LateUpdate()
	{
		if (!MainCamera.Instance)
		{
			return;
		}

		Transform mainCameraTransform = MainCamera.Instance.transform;
		transform.position = mainCameraTransform.position;

		if (skyCamera)
		{
			skyCamera.transform.rotation = mainCameraTransform.rotation;
		}
	}
}
