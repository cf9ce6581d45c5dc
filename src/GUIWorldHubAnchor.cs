using UnityEngine;

/// <summary>
/// Holds the last enabled anchor; only the anchor that is current clears it, so a later one is not
/// wiped by an older one being disabled.
/// </summary>
public class GUIWorldHubAnchor : MonoBehaviour
{
	public static GUIWorldHubAnchor Instance;
	
	void OnEnable()
	{
		Instance = this;
	}
	
	void OnDisable()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
