using UnityEngine;

/// <summary>
/// A tab of the shop; the selected tab shows its button selected.
/// </summary>
public class GUIElement_ShopTab : GUIElement_Base
{
	public UISprite iconSprite;
	public GUIButton button;

	public bool IsSelected
	{
		get { return button.IsSelected; }
		set { button.IsSelected = value; }
	}
}
