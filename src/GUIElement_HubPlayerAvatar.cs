using UnityEngine;

/// <summary>
/// One avatar the player can pick in the profile's avatar editor.
/// </summary>
public class GUIElement_HubPlayerAvatar : GUIElement_Base
{
	public GUIButton button;
	public UISprite iconSprite;

	public Item Avatar { get; private set; }

	public void Setup(Item avatar)
	{
		Avatar = avatar;
		iconSprite.spriteName = avatar.iconName;
	}
}
