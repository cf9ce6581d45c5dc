using UnityEngine;

public class GUIButton_PushHubScreen : GUIButton
{
	public GUIScreen screen;
	public bool preserveScreenStack = false;
	public string backgroundName = "overlay";

	public override void DoClick()
	{
		GUIScreen_Hub screenHub = GUIScreen.Get<GUIScreen_Hub>();

		// Ignores taps while the hub is still moving from the title to a screen.
		if(screenHub.IsOpen && screenHub.IsTransitioningFromTitleToScreen)
		{
			return;
		}

		// The background name is passed to the transition screen; the stack is kept only when
		// asked.
		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, backgroundName, preserveScreenStack:preserveScreenStack);
	}
}
