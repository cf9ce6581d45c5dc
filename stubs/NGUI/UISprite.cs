// Stand-in for NGUI (the UI toolkit): a sprite from an atlas, named.
using UnityEngine;

/// <summary>
/// Draws the atlas sprite called spriteName.
/// </summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] private string m_spriteName;

	public string spriteName
	{
		get { return m_spriteName; }
		set { m_spriteName = value; }
	}
}
