using UnityEngine;

/// <summary>
/// Renders a replacement-shader depth pass into a texture, one depth step before the main camera,
/// and publishes it globally as _DepthTexture and _MaxDepth.
/// </summary>
public class DepthCamera : MonoBehaviour
{
	public Shader shader;
	public RenderTexture renderTexture;
	public float maxDepth = 50f;
	
	private Camera mainCamera;
	private Camera subCamera;
	
	void LateUpdate()
	{
		// Only orthographicSize is re-synced each frame. Changes to FOV or the clip planes after
		// Awake are not mirrored.
		subCamera.orthographicSize = mainCamera.orthographicSize;
	}

	void Awake()
	{
		mainCamera = GetComponent<Camera>();
		
		GameObject subObject = new GameObject("DepthCamera");
		subCamera = subObject.AddComponent<Camera>();
		subObject.transform.parent = transform;
		subObject.transform.localPosition = Vector3.zero;
		subObject.transform.localRotation = Quaternion.identity;
		subCamera.clearFlags = CameraClearFlags.SolidColor;
		subCamera.backgroundColor = new Color(0f, 1f, 0f, 0f);
		// Also draws the DepthClear layer, which the main camera does not need to render.
		subCamera.cullingMask = mainCamera.cullingMask | (1 << LayerMask.NameToLayer("DepthClear"));
		
		subCamera.orthographic = mainCamera.orthographic;
		subCamera.orthographicSize = mainCamera.orthographicSize;
		subCamera.fieldOfView = mainCamera.fieldOfView;
		subCamera.nearClipPlane = mainCamera.nearClipPlane;
		subCamera.farClipPlane = mainCamera.farClipPlane;
		subCamera.depth = mainCamera.depth - 1f;
		
		subCamera.SetReplacementShader(shader, "RenderType");
		subCamera.targetTexture = renderTexture;
		
		Shader.SetGlobalTexture("_DepthTexture", renderTexture);
		Shader.SetGlobalFloat("_MaxDepth", maxDepth);
	}
}
