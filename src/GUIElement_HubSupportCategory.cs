using UnityEngine;

/// <summary>
/// Entry row with a name and a button.
/// </summary>
public class GUIElement_HubSupportCategory : GUIElement_Base
{
	public UILabel nameLabel;
	
	public GUIButton button;
}
