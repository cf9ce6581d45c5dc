using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start: the host's first scene reaches the title screens with the managers in place, through the intro and a first run, into the hub and back.</summary>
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

			// The intro shows its pages, then asks for costume, equipment and difficulty in turn (a
			// choice not yet asked can't be pressed); then the first run starts.
			Press("nextButton");
			Press("continueButton");
			Assert.Null(GameObject.Find("skisButton"));
			Press("maleButton");
			Press("skisButton");
			UICamera.Press(GameObject.Find("easyButton"));
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Game>().IsOpen));
			Assert.Equal("costume_male", ItemManager.Instance.GetItemSet("costume").EquippedItem.name);
			Assert.Equal("skis", ItemManager.Instance.GetItemSet("equipment").EquippedItem.name);

			// Escape pauses the run; home ends it on the rank screen, whose starting mount is a gift.
			Engine.RunFrames(300, 1f / 60f);
			NewProcess.Pause();
			Assert.Equal(Mission.Instance.CurrentDistance.ToString("N0"), GUIPiece.Get<GUIPiece_GameDistance>().distanceText.text);
			Assert.NotEqual(0, Mission.Instance.CurrentDistance);
			// The music button is a switch: off, then on again.
			Press("musicButton");
			Assert.False(SoundManager.Instance.MusicEnabled);
			Press("musicButton");
			Assert.True(SoundManager.Instance.MusicEnabled);
			UICamera.Press(GUIScreen.Get<GUIScreen_GamePause>().homeButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Rank>().IsOpen && !GUIScreenManager.IsBlocked));
			UICamera.Press(GUIPiece.Get<GUIPiece_Gift>().giftButton.gameObject);
			Engine.RunFrames(300, 1f / 60f);
			UICamera.Press(GUIPiece.Get<GUIPiece_Gift>().continueButton.gameObject);
			Engine.RunFrames(300, 1f / 60f);
			UICamera.Press(GUIScreen.Get<GUIScreen_Rank>().continueButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Title>().IsOpen && !GUIScreenManager.IsBlocked));
			Assert.Contains("open GUIScreen_Title\n", log.ToString());

			// The hub button on the title opens the hub, with the saved coins; a hub object opens
			// its screen, whose back button returns to the hub, and the hub's returns to the title.
			SaveGameManager.AddCoins(1500);
			Press("hubButton");
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Hub>().IsOpen && !GUIScreenManager.IsBlocked));
			Assert.Equal(SaveGameManager.Coins.ToString("N0"), GUIPiece.Get<GUIPiece_HubCoinCount>().coinCountLabel.text);
			Press("mapObject");
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_HubMainMissions>().IsOpen && !GUIScreenManager.IsBlocked));
			Press("backButton");
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Hub>().IsOpen && !GUIScreenManager.IsBlocked));
			Press("backButton");
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Title>().IsOpen && !GUIScreenManager.IsBlocked));
			Engine.Reset();
		}
	}

	static void Press(string name)
	{
		UICamera.Press(GameObject.Find(name));
		Engine.RunFrames(60, 1f / 60f);
	}
}
