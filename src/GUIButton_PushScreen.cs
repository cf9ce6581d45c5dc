using UnityEngine;

public class GUIButton_PushScreen : GUIButton
{
	public GUIScreen    screen;
	public string       tutorialPageSetName;

	public override void DoClick()
	{
		// Pushes the screen; tutorialPageSetName is not read here.
		GUIScreenManager.PushScreen(screen);
	}
}
