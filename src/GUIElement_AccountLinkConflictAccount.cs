using UnityEngine;

public class GUIElement_AccountLinkConflictAccount : GUIElement_Base
{
	public UILabel nameLabel;
	public UISprite iconSprite;
	public UISprite strikeoutSprite;

	/// <summary>
	/// Only applies the values; strikeout toggles the line sprite.
	/// </summary>
	public void Setup(string accountName, string accountSpriteName, bool strikeout)
	{
		nameLabel.text = accountName;
		iconSprite.spriteName = accountSpriteName;
		strikeoutSprite.enabled = strikeout;
	}
}
