using UnityEngine;

[ExecuteInEditMode]
public class CopyCameraProjectionMatrix : MonoBehaviour
{
	public Camera targetCamera;
	
	private Camera m_camera;
	
	/// <summary>
	/// Runs in edit mode too. The camera is looked up lazily because Awake may not have run in the
	/// editor.
	/// </summary>
	private void LateUpdate()
	{
		if (!m_camera)
		{
			m_camera = GetComponent<Camera>();
		}
		
		m_camera.projectionMatrix = targetCamera.projectionMatrix;
	}
}
