using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start: the host's first scene reaches the title screens with the managers in place, through the intro and a first run.</summary>
public class HostTests
{
	[Fact]
	public void StartReachesTheTitleScreensAndAnswersPresses()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			StringWriter log = new StringWriter();
			NewProcess.StartGame(server, log);
			Assert.Contains("open GUIScreen_Launcher", log.ToString());
			Assert.Contains("open GUIScreen_TitleLoad", log.ToString());
			Assert.False(GameManager.Instance.Initialising);
			Assert.True(OnlineManager.Instance.IsLoggedIn);
			Assert.True(ItemManager.Instance.IsLoaded);
			Assert.NotNull(Mission.Instance);
			Assert.NotNull(Location.Instance);
			Assert.True(GUIScreen.Get<GUIScreen_Tutorials>().IsOpen);

			// The intro asks for equipment, costume and difficulty; then the first run starts.
			UICamera.Press(GameObject.Find("skisButton"));
			Engine.RunFrames(60, 1f / 60f);
			UICamera.Press(GameObject.Find("maleButton"));
			Engine.RunFrames(60, 1f / 60f);
			UICamera.Press(GameObject.Find("easyButton"));
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Game>().IsOpen));
			Assert.Equal("costume_male", ItemManager.Instance.GetItemSet("costume").EquippedItem.name);

			// Escape pauses the run; home ends it on the rank screen, whose starting mount is a gift.
			Engine.RunFrames(300, 1f / 60f);
			Engine.PressKey(KeyCode.Escape);
			Engine.Frame(1f / 60f);
			Engine.ReleaseKey(KeyCode.Escape);
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_GamePause>().IsOpen && !GUIScreenManager.IsBlocked));
			UICamera.Press(GUIScreen.Get<GUIScreen_GamePause>().homeButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Rank>().IsOpen && !GUIScreenManager.IsBlocked));
			UICamera.Press(GUIPiece.Get<GUIPiece_Gift>().giftButton.gameObject);
			Engine.RunFrames(300, 1f / 60f);
			UICamera.Press(GUIPiece.Get<GUIPiece_Gift>().continueButton.gameObject);
			Engine.RunFrames(300, 1f / 60f);
			UICamera.Press(GUIScreen.Get<GUIScreen_Rank>().continueButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Title>().IsOpen));
			Assert.Contains("open GUIScreen_Title\n", log.ToString());
			Engine.Reset();
		}
	}
}
