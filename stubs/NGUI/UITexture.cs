// Stand-in for NGUI (the UI toolkit): a widget drawing a whole texture.
using UnityEngine;

/// <summary>
/// Draws mainTexture through the uvRect window.
/// </summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] private Texture m_texture;
	[SerializeField] private Rect m_uvRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] private Material m_material;

	public Texture mainTexture
	{
		get { return m_texture; }
		set { m_texture = value; }
	}

	/// The material the texture is drawn with (a custom shader's), or null for the default.
	public Material material
	{
		get { return m_material; }
		set { m_material = value; }
	}

	public Rect uvRect
	{
		get { return m_uvRect; }
		set { m_uvRect = value; }
	}
}
