using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The start's online jobs against the stand-in server: a run's high score and the leaderboards, accounts and friends, the hub's photos, news and support, the device's language.</summary>
public class HostOnlineTests
{
	[Fact]
	public void FinishedRunSubmitsItsHighScoreAndTheLeaderboardsRankItWithAFriends()
	{
		using (StandInServer server = new StandInServer())
		{
			// A friend on the server, whose score is the only one the global top holds.
			OnlineService online = server.Service<OnlineService>();
			string bob = online.AddPlayer("Bob");
			online.LinkAccount(bob, "google_play", "gB", "Bob");
			online.AddScore(bob, "mission_mountain", 5000);
			online.GlobalLeaderboardSize = 1;
			Program.DeviceAccount = "google_play:gA:Ann:gB";
			try
			{
				NewProcess.StartGame(server, TextWriter.Null);
				NewProcess.PlayIntro(300);
				GUIScreen_GameOver gameOver = GUIScreen.Get<GUIScreen_GameOver>();
				Assert.True(NewProcess.RunUntil(() => gameOver.IsOpen && !GUIScreenManager.IsBlocked, 6000));
				int score = Mission.Instance.Score;

				// The high score gets the name typed (an empty one is refused), then goes to the server.
				Press("nameEditButton");
				Type("Ann");
				Press("nameEditButton");
				Type("  ");
				Assert.Equal("Ann", SaveGameManager.LocalPlayerName);
				Press("submitButton");
				GUILeaderboard leaderboard = gameOver.leaderboardRef.GetInstance<GUILeaderboard>();
				// The local board holds the run's score among the mission's medals.
				Assert.Contains("Ann " + score.ToString("N0"), Entries(leaderboard));
				Assert.True(NewProcess.RunUntil(() => online.GetScores("mission_mountain").Any(s => s.Value == score)));

				// Friends: both, best first; global: the top, and the rank predicted for the player's best.
				Press("friendsScopeButton");
				Assert.Equal(new[] { "Bob 5,000", "Ann " + score.ToString("N0") }, Entries(leaderboard));
				Press("globalScopeButton");
				Assert.Equal(new[] { "Bob 5,000" }, Entries(leaderboard));
				Assert.Equal("2.", leaderboard.myRankLabel.text);
			}
			finally
			{
				Program.DeviceAccount = null;
			}
			Engine.Reset();
		}
	}

	[Fact]
	public void AGlobalLeaderboardThatFailedToLoadLoadsWhenAskedAgain()
	{
		using (StandInServer server = new StandInServer())
		{
			NewProcess.StartGame(server, TextWriter.Null);
			Assert.True(NewProcess.RunUntil(() => OnlineManager.Instance.IsLoggedIn));
			LeaderboardGroup group = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup("mission_mountain");
			int loads = 0;
			OnlineClient.Result last = OnlineClient.Result.OK;
			group.GlobalLeaderboardLoaded += (board, best, rank, result) => { loads++; last = result; };
			group.LoadLeaderboard(LeaderboardScope.Global);
			Assert.True(NewProcess.RunUntil(() => loads == 1));
			Assert.Equal(OnlineClient.Result.OK, last);

			// The global board fails (the friends board comes from the client's cache), then is asked for again.
			OnlineClient.Instance.ClearCacheUrl(OnlineLeaderboard.LeaderboardUrl + "?lb_id=mission_mountain&scope=global", false);
			server.Service<OnlineService>().DeleteLeaderboard("mission_mountain");
			group.LoadLeaderboard(LeaderboardScope.Global);
			Assert.True(NewProcess.RunUntil(() => loads == 2));
			Assert.Equal(OnlineClient.Result.LeaderboardNotFound, last);
			group.LoadLeaderboard(LeaderboardScope.Global);
			Assert.True(NewProcess.RunUntil(() => loads == 3));
			Engine.Reset();
		}
	}

	[Fact]
	public void SignedInAccountLinksFindsItsFriendsAndOnAFreshDeviceTakesItsPlayer()
	{
		using (StandInServer server = new StandInServer())
		{
			OnlineService online = server.Service<OnlineService>();
			string friend = online.AddPlayer("Bob");
			online.LinkAccount(friend, "google_play", "g2", "Bob");
			try
			{
				Program.DeviceAccount = "google_play:g1:Ann:g2";
				NewProcess.StartGame(server, TextWriter.Null);
				OnlineAccount account = OnlineAccount.Instances.Find(a => a.accountType == "google_play");
				Assert.True(account.IsLinked);
				string ann = OnlineManager.Instance.Player.id;
				Assert.Equal("g1", (string)online.GetPlayer(ann)["accounts"][0]["acc_id"]);
				Assert.Contains(OnlineManager.Instance.FriendPlayers, f => f.id == friend);

				NewProcess.StartGame(server, TextWriter.Null);
				Assert.Equal(ann, OnlineManager.Instance.Player.id);
			}
			finally
			{
				Program.DeviceAccount = null;
			}
			Engine.Reset();
		}
	}

	[Fact]
	public void TheHubsGalleryDeletesAndSharesPhotosOfARunAndItsNewsLeadsToASupportTicket()
	{
		using (StandInServer server = new StandInServer())
		{
			OnlineService online = server.Service<OnlineService>();
			online.AddNewsItem("n1", "Tell us", string.Empty, string.Empty, "support://t1");
			NewProcess.StartGame(server, TextWriter.Null);
			NewProcess.PlayIntro(300);
			// Each photo holds the run on the photo screen, then the run goes on.
			ScreenshotManager screenshots = Singleton<ScreenshotManager>.Instance;
			for (int i = 1; i <= 2; i++)
			{
				UICamera.Press(GUIPiece.Get<GUIPiece_GamePauseToggle>().photoButton.gameObject);
				Assert.True(NewProcess.RunUntil(() => screenshots.ScreenshotCount == i && GUIScreen.Get<GUIScreen_Game>().IsOpen && !GUIScreenManager.IsBlocked));
			}

			// From the run's end through the rank screen to the hub's gallery, newest photo first.
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_GameOver>().IsOpen && !GUIScreenManager.IsBlocked, 6000));
			foreach (string name in new[] { "submitButton", "nextButton", "giftButton", "continueButton", "continueButton", "hubButton", "photosObject" })
				Press(name);
			GUIScreen_HubPhotos photos = GUIScreen.Get<GUIScreen_HubPhotos>();
			Assert.True(NewProcess.RunUntil(() => photos.IsOpen && photos.photo.mainTexture));
			Assert.Equal("2", photos.indexLabel.text);
			Press("deleteButton");
			Press("deleteConfirmButton");
			Assert.Equal(1, screenshots.ScreenshotCount);
			Assert.Equal("1", photos.indexLabel.text);
			Press("shareButton");
			Assert.Equal(screenshots.GetImageFullPath(screenshots.Screenshots[0].screenshotId), Prime31.EtceteraAndroid.shares.Last().imagePath);

			// The server's news item replies through the support screen: an empty message is not sent.
			Press("closeButtonObject");
			Press("newsObject");
			Assert.Equal("Tell us", GUIScreen.Get<GUIScreen_HubNews>().newsItem.titleLabel.text);
			Press("linkButton");
			Press("sendButton");
			Assert.Empty(online.Tickets);
			Press("messageInput");
			Type("Hello");
			Press("sendButton");
			Assert.Equal("t1 Hello", string.Join(" ", online.Tickets.Select(t => t["ticket_id"] + " " + t["body"])));
			Engine.Reset();
		}
	}

	[Fact]
	public void AFirstStartTakesTheDevicesLanguageAndItsFonts()
	{
		string locale = System.Environment.GetEnvironmentVariable("LANG");
		using (StandInServer server = new StandInServer())
		{
			try
			{
				System.Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
				NewProcess.StartGame(server, TextWriter.Null);
				Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
				Assert.Equal("font_fr", LocManager.Instance.fontReferences.title.replacement.name);
				Assert.Equal("fr", (string)server.Service<OnlineService>().GetDevice(OnlineManager.Instance.Player.id)["language"]);
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("LANG", locale);
			}
			Engine.Reset();
		}
	}

	/// <summary>The leaderboard's rows as "name score".</summary>
	static string[] Entries(GUILeaderboard leaderboard)
	{
		return Enumerable.Range(0, leaderboard.entryList.ElementCount).Select(i => leaderboard.entryList.GetElementAt<GUIElement_CommonLeaderboardEntry>(i))
			.Select(e => e.playerNameLabel.text + " " + e.scoreLabel.text).ToArray();
	}

	static void Press(string name)
	{
		UICamera.Press(GameObject.Find(name));
		Engine.RunFrames(300, 1f / 60f);
	}

	static void Type(string text)
	{
		Engine.TypeText(text + "\n");
		Engine.RunFrames(60, 1f / 60f);
	}
}
