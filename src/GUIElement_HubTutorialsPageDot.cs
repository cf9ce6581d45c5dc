using UnityEngine;

/// <summary>
/// One page indicator dot with a button.
/// </summary>
public class GUIElement_HubTutorialsPageDot : GUIElement_Base
{
	public GameObject selectedObject;
	public GameObject unselectedObject;
	
	public GUIButton button;

	
	/// <summary>
	/// Write-only; only the selected object is toggled.
	/// </summary>
	public bool IsSelected
	{
		set
		{
			selectedObject.SetActive(value);
		}
	}
}
