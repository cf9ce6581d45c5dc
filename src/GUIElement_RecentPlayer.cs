using UnityEngine;

/// <summary>
/// Recent-player entry.
/// </summary>
[System.Serializable]
public class GUIElement_RecentPlayer : GUIElement_Base
{
    public UISprite iconSprite;
    public UILabel nameLabel;
    public GUIButton button;

	[Header("Defaults")]
	public string defaultIconName;

	public string customIconName;
	public string customNameTerm;

	
	//-----//
	// API //
	//-----//
	
	public void SetupCustom()
	{
		iconSprite.spriteName = customIconName;
		GUIUtils.SetTerm(nameLabel, customNameTerm);
	}
	
	public void Setup(string iconName, string playerName)
	{
		// A null or empty icon name falls back to the default icon.
		iconSprite.spriteName = !string.IsNullOrEmpty(iconName) ? iconName : defaultIconName;
		nameLabel.text = playerName;
	}
}
