using UnityEngine;

/// <summary>
/// Sets the queue every frame. Accessing .material gives this renderer its own material instance.
/// </summary>
public class SetRenderQueue : MonoBehaviour
{
	public int renderQueue;

	private void LateUpdate()
	{
		base.GetComponent<Renderer>().material.renderQueue = this.renderQueue;
	}
}
