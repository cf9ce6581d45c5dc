using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start's run on the slope: stunts, coins, a mount and its flame, a hazard, the threat and the run's end.</summary>
public class HostRunTests
{
	[Fact]
	public void RunScoresCollectsMountsAndIsCaughtTwiceThenEndsOnTheServerAndRestarts()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			NewProcess.StartGame(server, new StringWriter());
			NewProcess.PlayIntro(300);
			Assert.True(NewProcess.RunUntil(() => Player.Instance));
			// Background objects and props along the slope.
			Assert.NotEmpty(Object.FindObjectsOfType<BackgroundObject>());
			Assert.NotNull(GameObject.Find("tree(Clone)"));
			// The player owns a second chance, as a booster reward gives one.
			SaveGameManager.BuyItem(0, "second_chance", 1, "reward-test");

			// The chain's coins on the way down light the flame; a trick over the jump scores times the combo.
			Assert.True(NewProcess.RunUntil(() => !Player.Instance.Actor.OnGround));
			Assert.Equal("5", GUIPiece.Get<GUIPiece_GameCoinCount>().coinCountText.text);
			Assert.Equal(FlamePowerup.Level.Yellow, Player.Instance.IgnitionLevel);
			Key(KeyCode.LeftArrow);
			Assert.True(NewProcess.RunUntil(() => Mission.Instance.Score == 200));
			Assert.Equal(2, Singleton<StuntManager>.Instance.Combo);

			// The yeti is mounted; gliding on it raises the flame the coins lit.
			Assert.True(NewProcess.RunUntil(() => Player.Instance.Category == "yeti"));
			Key(KeyCode.Space);
			Assert.True(NewProcess.RunUntil(() => Player.Instance.IgnitionLevel == FlamePowerup.Level.Blue));

			// A rock knocks the skier over and the threat catches it: time slows and a second chance is offered.
			Assert.True(NewProcess.RunUntil(() => Player.Instance is Player_Tumble));
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_GameDead>().IsOpen));
			Assert.True(Player.Instance is Player_Dead);
			GUIElement_GameBooster booster = null;
			Assert.True(NewProcess.RunUntil(() => (booster = Object.FindObjectOfType<GUIElement_GameBooster>()) != null && !GUIScreenManager.IsBlocked));
			Assert.Equal(0.15f, Time.timeScale, 2);
			UICamera.Press(booster.button.gameObject);
			Engine.Frame(1f / 60f);
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
			Assert.Equal("skier", Player.Instance.Category);
			Assert.Equal(-200f, Threat.Instance.transform.position.x - Player.Instance.transform.position.x, 0);

			// Caught again, with no chance left, the run ends with its sting, showing its score, which reaches the server.
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_GameOver>().IsOpen, 6000));
			Assert.True(SoundManager.Instance.IsPlayingSting());
			Assert.True(NewProcess.RunUntil(() => !GUIScreenManager.IsBlocked));
			int score = Mission.Instance.Score;
			Assert.Equal(score.ToString("N0"), GUIScreen.Get<GUIScreen_GameOver>().scoreLabel.text);
			Press("submitButton");
			Assert.True(NewProcess.RunUntil(() => server.Service<StandIn.OnlineService>().GetScores("mission_mountain").Any(s => s.Value == score)));

			// Through the rank screens, their gifts opened, to the title, whose go button begins a new run.
			Press("nextButton");
			for (int i = 0; i < 12 && !GUIScreen.Get<GUIScreen_Title>().IsOpen; i++)
			{
				Press("giftButton");
				Press("continueButton");
			}
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Title>().IsOpen));
			UICamera.Press(GUIPiece.Get<GUIPiece_CommonGoButton>().button.gameObject);
			Assert.True(NewProcess.RunUntil(() => Player.Instance && GUIScreen.Get<GUIScreen_Game>().IsOpen));
			Assert.Equal(0, Mission.Instance.Score);
			Engine.Reset();
		}
	}

	[Fact]
	public void CoinCountShowsAddedCoinsThenTheTokensAndHides()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			NewProcess.StartGame(server, new StringWriter());
			NewProcess.PlayIntro(300);
			GUIPiece_GameCoinCount coinCount = GUIPiece.Get<GUIPiece_GameCoinCount>();
			Assert.True(NewProcess.RunUntil(() => coinCount.coinCountText.text == "5" && coinCount.IsShowingCoinsOrTokens));
			// A coin worth five and a token come while the coins show, as the mission reports them: once the
			// coins have been up a while the tokens are shown in turn, then the piece hides.
			coinCount.ShowAddedCoinCount(Player.Instance.transform.position, 5);
			coinCount.SetTokenCount(SaveGameManager.Tokens + 1);
			Assert.True(NewProcess.RunUntil(() => coinCount.tokensContainer.gameObject.activeSelf, 300));
			Assert.True(NewProcess.RunUntil(() => !coinCount.IsShowingCoinsOrTokens, 300));
			Engine.Reset();
		}
	}

	static void Press(string name)
	{
		UICamera.Press(GameObject.Find(name));
		Engine.RunFrames(300, 1f / 60f);
	}

	static void Key(KeyCode key)
	{
		Engine.PressKey(key);
		Engine.Frame(1f / 60f);
		Engine.ReleaseKey(key);
	}
}
