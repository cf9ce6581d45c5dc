using UnityEngine;

/// <summary>
/// One line of an item's stats in the shop, with the icon and label theme of a good or a bad
/// effect.
/// </summary>
public class GUIElement_ShopItemStat : GUIElement_Base
{
	public UILabel descriptionLabel;
	public UISprite iconSprite;
	public string positiveIconSpriteName;
	public string negativeIconSpriteName;
	public GUILabelTheme positiveLabelTheme;
	public GUILabelTheme negativeLabelTheme;
}
