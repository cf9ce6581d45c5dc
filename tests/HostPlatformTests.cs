using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

/// <summary>The Android platform's managers through the start: ads from the networks' queue, push registration and a notification's deep link.</summary>
public class HostPlatformTests
{
	[Fact]
	public void RestartShowsAnInterstitialOnlyAfterItsDelayAndTheNetworksTakeTurns()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			server.Service<StandIn.OnlineService>().SetAdsConfig(Program.AdsConfig);
			NewProcess.StartGame(server, new StringWriter());
			int seen = Analytics.customEvents.Count;
			PlayToTitle();

			// The go button restarts the mission before the config's first delay: no interstitial.
			Press("button");
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Game>().IsOpen));
			// Past the delay one network shows it; a restart right after is within the repeat
			// delay; after that the next network in the queue shows it. The run waits paused.
			Restart(40);
			Restart(0);
			Restart(60);
			string[] interstitials = Analytics.customEvents.Skip(seen).Where(e => e.name == "ad_start" && (string)e.data["zone_id"] == "interstitial_restart")
				.Select(e => (string)e.data["source"]).ToArray();
			Assert.Equal(new[] { "AdManager_UnityAds", "AdManager_NativeX" }, interstitials);
			Engine.Reset();
		}
	}

	[Fact]
	public void PushRegistrationReachesTheServerAndTheLaunchNotificationsDeepLinkOpens()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			Prime31.GoogleCloudMessaging.launchNotification = "{\"url\":\"news://\"}";
			NewProcess.Reset();
			Program.Start(Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid()), server.BaseUrl, new StringWriter());
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_HubNews>().IsOpen));
			StandIn.OnlineService online = server.Service<StandIn.OnlineService>();
			Assert.Equal("gcm-123456789012-" + SystemInfo.deviceUniqueIdentifier, (string)online.GetDevice(online.PlayerIds.Single())["gcm_id"]);
			Engine.Reset();
		}
	}

	/// <summary>
	/// The intro, a first run ended from the pause screen, and the rank screens' gifts, to the title.
	/// </summary>
	static void PlayToTitle(int runFrames = 0)
	{
		NewProcess.PlayIntro(200);
		Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Game>().IsOpen));
		Engine.RunFrames(runFrames, 1f / 60f);
		Pause();
		Press("homeButton");
		TakeRankGifts();
		Assert.True(GUIScreen.Get<GUIScreen_Title>().IsOpen);
	}

	/// <summary>
	/// Takes the gifts of each rank screen that opens before the title or a run.
	/// </summary>
	static void TakeRankGifts()
	{
		while (NewProcess.RunUntil(() => (GUIScreen.Get<GUIScreen_Rank>().IsOpen || GUIScreen.Get<GUIScreen_Title>().IsOpen || GUIScreen.Get<GUIScreen_Game>().IsOpen)
			&& !GUIScreenManager.IsBlocked) && GUIScreen.Get<GUIScreen_Rank>().IsOpen)
		{
			Press("giftButton");
			Press("continueButton");
			Press("continueButton");
		}
	}

	static void Restart(int secondsPaused)
	{
		Pause();
		if (secondsPaused > 0)
		{
			// Paused again after the wait, the interstitial is cached for the restart.
			Engine.RunFrames(60 * secondsPaused, 1f / 60f);
			Press("resumeButton");
			Pause();
		}
		Press("restartButton");
		// A restart that wins a rank shows the rank screen and then the title, whose go button
		// restarts the run.
		TakeRankGifts();
		if (GUIScreen.Get<GUIScreen_Title>().IsOpen)
			Press("button");
		Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Game>().IsOpen && !GUIScreenManager.IsBlocked));
	}

	static void Pause()
	{
		Engine.RunFrames(60, 1f / 60f);
		NewProcess.Pause();
	}

	static void Press(string name)
	{
		UICamera.Press(GameObject.Find(name));
		Engine.RunFrames(200, 1f / 60f);
	}
}
