using UnityEngine;

/// <summary>
/// The warning shown for one kind of threat; named after the threat category it stands for.
/// </summary>
public class GUIThreatWidget : MonoBehaviour
{
	public UIWidget glow;
}
