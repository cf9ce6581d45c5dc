public class GUIButton_Back : GUIButton
{
	public override void DoClick()
	{
		// Back presses during a screen transition are ignored.
		if (!GUIScreenManager.CurrentScreen.IsTransitioning)
		{
			GUIScreenManager.CurrentScreen.OnBack();
		}
	}
}
