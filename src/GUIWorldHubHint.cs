using UnityEngine;

public class GUIWorldHubHint : MonoBehaviour
{
	public GUITransition transition;
	
	public void Update()
	{
		GUIScreen_Title titleScreen = GUIScreen.Get<GUIScreen_Title>();
		// Polled each frame instead of driven by events, so the hint tracks the title screen's
		// flag directly.
		transition.SetVisible(titleScreen.ShouldShowHubHint);
	}
}
