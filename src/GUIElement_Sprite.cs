using UnityEngine;

/// <summary>
/// A list element that shows one sprite.
/// </summary>
public class GUIElement_Sprite : GUIElement_Base
{
	public UISprite sprite;
}
