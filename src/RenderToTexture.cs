using UnityEngine;

public class RenderToTexture : MonoBehaviour
{
	public Camera subCamera;
	
	private Camera m_camera;

	/// <summary>
	/// Renders the disabled sub-camera by hand after the main camera, using the main camera's
	/// current projection.
	/// </summary>
	void OnPostRender()
	{
		subCamera.projectionMatrix = m_camera.projectionMatrix;
		subCamera.Render();
	}
	
	void Awake()
	{
		m_camera = GetComponent<Camera>();
		subCamera.enabled = false;
	}
}
