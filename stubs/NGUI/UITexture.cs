// Stand-in for NGUI (the UI toolkit): a widget drawing a whole texture.
using UnityEngine;

/// <summary>
/// Draws mainTexture through the uvRect window.
/// </summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] private Texture m_texture;
	[SerializeField] private Rect m_uvRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return m_texture; }
		set { m_texture = value; }
	}

	public Rect uvRect
	{
		get { return m_uvRect; }
		set { m_uvRect = value; }
	}
}
