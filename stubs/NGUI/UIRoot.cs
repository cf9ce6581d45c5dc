// Stand-in for NGUI (the UI toolkit): the root of a UI, which scales it to a fixed height.
using UnityEngine;

/// <summary>
/// Scales the UI so the screen is manualHeight units tall.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	/// <summary>
	/// UI units per screen pixel.
	/// </summary>
	public float pixelSizeAdjustment
	{
		get { return Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; }
	}

	/// <summary>
	/// The pixel size adjustment of the root above go; 1 outside a root.
	/// </summary>
	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? root.pixelSizeAdjustment : 1f;
	}
}
