using UnityEngine;

/// <summary>
/// Scrolls the texture of this object's renderer at a steady speed, in UV units per second.
/// </summary>
public class UVScroller : MonoBehaviour
{
	public Vector2 speed = new Vector2(0.1f, 0f);
	public string textureName = "_MainTex";

	private Renderer m_renderer;
	private Vector2 m_offset;

	private void Awake()
	{
		m_renderer = GetComponent<Renderer>();
	}

	private void Update()
	{
		// Wrapped to 0..1 so the offset never loses precision.
		m_offset.x = Mathf.Repeat(m_offset.x + speed.x * Time.deltaTime, 1f);
		m_offset.y = Mathf.Repeat(m_offset.y + speed.y * Time.deltaTime, 1f);
		m_renderer.material.SetTextureOffset(textureName, m_offset);
	}
}
