public class GUIButton_WorldHub : GUIButton
{
	public override void DoClick()
	{
		GUIScreen.Get<GUIScreen_Hub>().TransitionFromTitle();
	}
}
