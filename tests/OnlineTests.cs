/*
 * Tests OnlineManager against a StandInServer by running engine frames until the task queue is
 * idle. The areas covered are login, tasks sent by priority, score submission and its refusal
 * rules, and the save game's upload, download, token conflicts and merges between installs. Config
 * flags, news reloading, error results and the store without payment are tested as well. Each test
 * restarts the game with StartGame, which stores the server address and rebuilds the managers the
 * save game's sync needs. Passing an earlier folder starts the same install again, while a null
 * folder makes a new install; copying the device id across makes an install log in as the same
 * player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The online client against the stand-in server: login, the task queue, scores, the save game's
/// upload and download, config, news and error results; and the unpaid store.
/// </summary>
public class OnlineTests
{
	const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;

	/// <summary>
	/// A new start of the game pointed at the server, in the data folder (a new one when null),
	/// with the managers the save game's sync reloads; returns the folder.
	/// </summary>
	static string StartGame(string serverAddress, string dataPath = null)
	{
		// NewProcess.Reset clears the previous start before the data folder is set, so each call
		// behaves as a new launch; the Guid gives every new install its own temp folder.
		NewProcess.Reset();
		Engine.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
		// The address is written to PlayerPrefs under OnlineClient.ServerAddressKey before
		// OnlineManager is added.
		PlayerPrefs.SetString(OnlineClient.ServerAddressKey, serverAddress);

		new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
		new GameObject("OnlineManager").AddComponent<OnlineManager>();
		// ItemManager and RankManager get empty arrays, so they start with no item sets and no
		// ranks.
		new GameObject("ItemManager").AddComponent<ItemManager>().itemSets = new ItemSet[0];
		new GameObject("MissionManager").AddComponent<MissionManager>();
		new GameObject("ChallengeManager").AddComponent<ChallengeManager>();
		new GameObject("RankManager").AddComponent<RankManager>().ranks = new RankManager.RankDescriptor[0];
		return Engine.DataPath;
	}

	static void RunUntil(Func<bool> done)
	{
		// Runs at most 1000 frames and stops as soon as done holds; the final assert turns a
		// condition that never comes true into a "timed out" failure instead of an endless loop.
		for (int i = 0; i < 1000 && !done(); i++)
		{
			Engine.Frame();
		}
		Assert.True(done(), "timed out");
	}

	static bool IsIdle()
	{
		// Idle means no login is in progress and FindTask with the base OnlineTask type finds
		// nothing queued.
		return !OnlineManager.Instance.IsLoggingIn && OnlineManager.Instance.FindTask<OnlineTask>() == null;
	}

	/// <summary>Logs in and runs the queue until it is empty.</summary>
	static void LogIn()
	{
		OnlineManager.Instance.Init();
		RunUntil(IsIdle);
		Assert.True(OnlineManager.Instance.IsLoggedIn);
	}

	/// <summary>The save game the server holds for the player, as the game reads it.</summary>
	static SaveGame StoredSaveGame(StandInServer server, string playerId)
	{
		// The server's bytes are written to a file in the data folder so SaveGame.Load can read
		// them the same way it reads a save on disk.
		string path = Path.Combine(Engine.DataPath, "stored.savegame");
		File.WriteAllBytes(path, server.Service<OnlineService>().GetSaveGame(playerId));
		SaveGame saveGame = new SaveGame();
		Assert.True(saveGame.Load(path));
		return saveGame;
	}

	static SaveGameLeaderboardEntry AddScore(string missionId, int score)
	{
		// The mission is created first so its board exists before the entry is added; the entry's
		// own ExtraData is what the server's submission is later compared against.
		SaveGameManager.CreateMission(missionId, LeaderboardUnits.Point, LeaderboardSorting.Descending);
		string extraData = SaveGameManager.GenerateScoreExtraData(score, 2567, 61.8f, 47, 2, false, 0, 3, Difficulty.Hard);
		SaveGameLeaderboardEntry entry = SaveGameManager.GenerateLeaderboardEntry("avatar", "Ann", score, Difficulty.Hard, extraData);
		SaveGameManager.AddLeaderboardEntry(missionId, entry);
		return entry;
	}

	[Fact]
	public void LoginThenQueuedTasksRunOneAtATimeByPriority()
	{
		using (StandInServer server = new StandInServer())
		{
			StartGame(server.BaseUrl);
			int loggedIn = 0;
			// Both tasks are queued before Init, and the status text is set before any frame runs,
			// so the status task reads it.
			OnlineManager.Instance.LoggedIn += () => loggedIn++;
			// Queued before the login: they wait for its session.
			OnlineManager.Instance.AddTask(new OnlineTask_SubmitHighScore("m1", 10, Difficulty.Easy, string.Empty), null);
			OnlineTask_ServerStatus status = new OnlineTask_ServerStatus();
			OnlineManager.Instance.AddTask(status, null);
			server.Service<OnlineService>().Status = "all good";

			OnlineManager.Instance.Init();
			RunUntil(IsIdle);

			Assert.Equal(1, loggedIn);
			string playerId = OnlineManager.Instance.Player.id;
			Assert.Contains(playerId, server.Service<OnlineService>().PlayerIds);
			Assert.Equal(playerId, OnlineManager.Instance.LastPlayerId);
			// The tasks' requests reached the server one at a time, in the order of their priority.
			string[] taskPaths = { "/savegame/load", "/savegame/store", "/serverstatus", "/device/update", "/scores/submit" };
			// FindAll keeps only these paths from the server's request log, in arrival order, so
			// the assert checks both that each request was sent and their order: the score task,
			// queued first, reaches the server last.
			Assert.Equal(taskPaths, server.RequestPaths.FindAll(p => System.Array.IndexOf(taskPaths, p) >= 0));
			Assert.Equal("all good", status.ServerStatus);
			// The first score the server holds for m1 is the 10 that was submitted.
			Assert.Equal(10, server.Service<OnlineService>().GetScores("m1")[0].Value);
		}
	}

	[Fact]
	public void HighScoresReachTheServerAndAreMarkedSubmitted()
	{
		using (StandInServer server = new StandInServer())
		{
			StartGame(server.BaseUrl);
			// Played offline: submitted on login.
			SaveGameLeaderboardEntry offline = AddScore("m1", 1200);
			Assert.False(offline.IsSubmitted);
			LogIn();
			// The login's merge made the save game a new copy: its own entry is the one marked.
			Assert.True(((SaveGameLeaderboardEntry)SaveGameManager.GetLeaderboard("m1").GetEntry(0)).IsSubmitted);

			// A score added while logged in queues a submit task at once, and its entry is marked
			// once the queue drains.
			SaveGameLeaderboardEntry online = AddScore("m1", 1500);
			Assert.NotNull(OnlineManager.Instance.FindTask<OnlineTask_SubmitHighScore>());
			RunUntil(IsIdle);
			Assert.True(online.IsSubmitted);

			OnlineService service = server.Service<OnlineService>();
			// After 1200 and then 1500 were submitted, the board holds a single score: this
			// player's 1500.
			KeyValuePair<string, int> best = Assert.Single(service.GetScores("m1"));
			Assert.Equal(OnlineManager.Instance.Player.id, best.Key);
			Assert.Equal(1500, best.Value);
			// Submissions[1] is the second submission, the online one; it carries the entry's
			// extra data and sends Difficulty.Hard as the number 1.
			Newtonsoft.Json.Linq.JObject submission = service.Submissions[1];
			Assert.Equal(online.ExtraData, (string)submission["extradata"]);
			Assert.Equal(1, (int)submission["difficulty"]);
		}
	}

	[Fact]
	public void RefusedScoresFollowTheirRules()
	{
		using (StandInServer server = new StandInServer())
		{
			OnlineService service = server.Service<OnlineService>();
			StartGame(server.BaseUrl);
			LogIn();

			// A closed board never takes it: counted as submitted. A missing one: tried again later.
			service.CloseLeaderboard("closed");
			service.DeleteLeaderboard("gone");
			SaveGameLeaderboardEntry closed = AddScore("closed", 700);
			SaveGameLeaderboardEntry gone = AddScore("gone", 800);
			// Both scores go out in the same drain of the queue.
			RunUntil(IsIdle);
			Assert.True(closed.IsSubmitted);
			Assert.False(gone.IsSubmitted);

			// A game too old for scores stops sending them.
			service.ScoresRequireUpdate = true;
			AddScore("m1", 900);
			// The task is looked up right after AddScore queues it and before any frame runs, so
			// its result can still be read once it has finished.
			OnlineTask_SubmitHighScore refused = OnlineManager.Instance.FindTask<OnlineTask_SubmitHighScore>();
			RunUntil(IsIdle);
			Assert.Equal(OnlineClient.Result.GameUpdateRequiredForScores, refused.LastResult);
			// The refusal also sets the manager-wide IsGameUpdateRequiredForScores flag.
			Assert.True(OnlineManager.IsGameUpdateRequiredForScores);

			// Turning the server's requirement off does not clear that flag, so the 950 is never
			// sent; Submissions is still empty at the end, so none of this test's scores were
			// recorded.
			service.ScoresRequireUpdate = false;
			AddScore("m1", 950);
			RunUntil(IsIdle);
			Assert.Empty(service.Submissions);
		}
	}

	[Fact]
	public void SaveGameUploadsAndAnotherInstallMergesIntoIt()
	{
		using (StandInServer server = new StandInServer())
		{
			string firstInstall = StartGame(server.BaseUrl);
			// The 100 coins earned before the first login go up with it, and the save game takes
			// the new player's id.
			SaveGameManager.AddCoins(100, "gift-a");
			LogIn();
			string playerId = OnlineManager.Instance.Player.id;
			Assert.Equal(playerId, SaveGameManager.CurrentSaveGame.Id);
			Assert.Equal(100, StoredSaveGame(server, playerId).Coins);

			// A second install of the same player, with progress of its own.
			string deviceId = PlayerPrefs.GetString(OnlineManager.DeviceIdKey);
			StartGame(server.BaseUrl);
			PlayerPrefs.SetString(OnlineManager.DeviceIdKey, deviceId);
			SaveGameManager.AddCoins(30, "gift-b");
			int synchronised = 0;
			// Synchronised is subscribed before LogIn so the login's merge is counted.
			SaveGameManager.Synchronised += () => synchronised++;
			LogIn();

			Assert.Equal(1, synchronised);
			Assert.Equal(playerId, SaveGameManager.CurrentSaveGame.Id);
			// The server's 100 plus this install's 30, earned under another transaction id, give
			// 130, both locally and in the stored copy.
			Assert.Equal(130, SaveGameManager.Coins);
			SaveGame stored = StoredSaveGame(server, playerId);
			Assert.Equal(playerId, stored.Id);
			Assert.Equal(130, stored.Coins);

			// Nothing new: Synchronise sends nothing.
			SaveGameManager.Synchronise();
			Assert.Null(OnlineManager.Instance.FindTask<OnlineTask>());

			// A fresh install adds nothing, yet takes the account's progress and tells the game.
			StartGame(server.BaseUrl);
			PlayerPrefs.SetString(OnlineManager.DeviceIdKey, deviceId);
			// The counter runs across starts: the second install's login counted 1, this one
			// brings it to 2, and the first install's brings it to 3.
			SaveGameManager.Synchronised += () => synchronised++;
			LogIn();
			Assert.Equal(2, synchronised);
			Assert.Equal(130, SaveGameManager.Coins);

			// The first install, with nothing new of its own, takes the other's progress and tells the game too.
			StartGame(server.BaseUrl, firstInstall);
			SaveGameManager.Synchronised += () => synchronised++;
			LogIn();
			Assert.Equal(3, synchronised);
			Assert.Equal(130, SaveGameManager.Coins);
		}
	}

	[Fact]
	public void UploadWithAStaleTokenDownloadsMergesAndUploadsAgain()
	{
		using (StandInServer server = new StandInServer())
		{
			StartGame(server.BaseUrl);
			SaveGameManager.AddCoins(100, "gift-a");
			LogIn();
			string playerId = OnlineManager.Instance.Player.id;

			// Meanwhile the server's copy moves on, as when another install uploads.
			OnlineTask_DownloadSaveGame peek = new OnlineTask_DownloadSaveGame();
			OnlineManager.Instance.AddTask(peek, null);
			RunUntil(IsIdle);
			// Uploading with the token just downloaded is accepted and moves the server's copy
			// past the one this install last saw.
			OnlineTask_UploadSaveGame other = new OnlineTask_UploadSaveGame(peek.Token);
			OnlineManager.Instance.AddTask(other, null);
			RunUntil(IsIdle);
			Assert.Equal(OnlineClient.Result.OK, other.LastResult);

			SaveGameManager.AddCoins(5, "gift-c");
			List<OnlineClient.Result> uploads = new List<OnlineClient.Result>();
			SaveGameManager.Synchronise();
			// The upload task is found right after Synchronise queues it, so the Finished handler
			// is attached before any frame runs.
			OnlineManager.Instance.FindTask<OnlineTask_UploadSaveGame>().Finished += t => uploads.Add(t.LastResult);
			RunUntil(IsIdle);
			// The only watched upload ends in DataConflict, yet the server holds 105 = 100 + 5:
			// the conflict led to a download, a merge and a separate upload task that this handler
			// does not watch.
			Assert.Equal(new[] { OnlineClient.Result.DataConflict }, uploads);
			Assert.Equal(105, StoredSaveGame(server, playerId).Coins);

			// The token is the server's again: the next upload goes through.
			SaveGameManager.AddCoins(1, "gift-d");
			SaveGameManager.Synchronise();
			OnlineManager.Instance.FindTask<OnlineTask_UploadSaveGame>().Finished += t => uploads.Add(t.LastResult);
			RunUntil(IsIdle);
			// uploads[1] is the second watched task's result; 106 = 105 + 1.
			Assert.Equal(OnlineClient.Result.OK, uploads[1]);
			Assert.Equal(106, StoredSaveGame(server, playerId).Coins);
		}
	}

	[Fact]
	public void SaveGameOfAnotherPlayerWaitsForResolveThenOverwrites()
	{
		using (StandInServer server = new StandInServer())
		{
			StartGame(server.BaseUrl);
			SaveGameManager.AddCoins(100, "gift-a");
			LogIn();
			string firstPlayerId = OnlineManager.Instance.Player.id;
			string firstDeviceId = PlayerPrefs.GetString(OnlineManager.DeviceIdKey);

			// A second, separate install logs in and becomes a different player with 30 coins.
			string folder = StartGame(server.BaseUrl);
			SaveGameManager.AddCoins(30, "gift-b");
			LogIn();
			string secondPlayerId = SaveGameManager.CurrentSaveGame.Id;
			Assert.NotEqual(firstPlayerId, secondPlayerId);

			// This install now logs in as the first player.
			StartGame(server.BaseUrl, folder);
			PlayerPrefs.SetString(OnlineManager.DeviceIdKey, firstDeviceId);
			OnlineManager.Instance.Init();
			// Frames run until the download reports a conflict between the local save game, which
			// is the second player's, and the first player's account.
			RunUntil(() => OnlineManager.Instance.CurrentTask is OnlineTask_DownloadSaveGame && ((OnlineTask_DownloadSaveGame)OnlineManager.Instance.CurrentTask).HasIdConflict);
			// Thirty more frames show the download stays waiting on the conflict; meanwhile the
			// local save game keeps the second player's id and its 30 coins.
			Engine.RunFrames(30);
			OnlineTask_DownloadSaveGame download = (OnlineTask_DownloadSaveGame)OnlineManager.Instance.CurrentTask;
			// A conflict screen created now reports that it should show while the conflict is
			// pending.
			Assert.True(Engine.CreatePrefab("conflict").AddComponent<GUIScreen_SaveGameConflict>().ShouldShow);
			// The device update is still queued, waiting behind the download.
			Assert.NotNull(OnlineManager.Instance.FindTask<OnlineTask_UpdateDevice>());
			Assert.Equal(secondPlayerId, SaveGameManager.CurrentSaveGame.Id);
			Assert.Equal(30, SaveGameManager.Coins);

			// Resolving picks Overwrite: the local save game becomes the first player's with 100
			// coins, and the queue then empties.
			download.ResolveIdConflict();
			Assert.Equal(SaveGameMergeMode.Overwrite, download.MergeMode);
			Assert.Equal(firstPlayerId, SaveGameManager.CurrentSaveGame.Id);
			Assert.Equal(100, SaveGameManager.Coins);
			Assert.Null(OnlineManager.Instance.FindTask<OnlineTask>());

			// Restarting in the same folder reads the overwritten save from disk, so the result
			// was saved and not only held in memory.
			StartGame(server.BaseUrl, folder);
			Assert.Equal(100, SaveGameManager.Coins);
		}
	}

	[Fact]
	public void ConfigFlagsComeWithTheLogin()
	{
		using (StandInServer server = new StandInServer())
		{
			server.Service<OnlineService>().SetConfigFlag("double_coins", true);
			server.Service<OnlineService>().SetConfigFlag("winter_event", false);
			StartGame(server.BaseUrl);
			int changed = 0;
			// ConfigChanged must fire once for the login, and the LoggedIn handler reads a flag to
			// show the config is already in place when LoggedIn fires.
			OnlineManager.Instance.ConfigChanged += () => changed++;
			bool flagAtLogin = false;
			OnlineManager.Instance.LoggedIn += () => flagAtLogin = OnlineManager.Instance.GetConfigFlag("double_coins");
			LogIn();

			Assert.Equal(1, changed);
			Assert.True(flagAtLogin);
			// A flag set false and a flag never set both read false.
			Assert.False(OnlineManager.Instance.GetConfigFlag("winter_event"));
			Assert.False(OnlineManager.Instance.GetConfigFlag("unknown"));
		}
	}

	[Fact]
	public void NewsLoadsAndReloadsOnlyWhenForcedOrOld()
	{
		using (StandInServer server = new StandInServer())
		{
			OnlineService service = server.Service<OnlineService>();
			service.AddNewsItem("n1", "Snow", "Fresh snow", "res://news_snow", "shop://boards");
			StartGame(server.BaseUrl);
			List<OnlineClient.Result> loads = new List<OnlineClient.Result>();
			OnlineManager.Instance.NewsItemsLoaded += r => loads.Add(r);

			// LoadNews without an argument loads when nothing is held yet; each load reports its
			// result through NewsItemsLoaded.
			OnlineManager.Instance.LoadNews();
			RunUntil(() => loads.Count == 1);
			Assert.Equal(OnlineClient.Result.OK, loads[0]);
			OnlineNewsItem item = Assert.Single(OnlineManager.Instance.NewsItems);
			Assert.Equal("Fresh snow", item.Body);
			Assert.Equal("shop://boards", item.LinkUrl);
			Assert.False(item.Viewed);
			// MarkViewed records the item's id in the save game.
			item.MarkViewed();
			Assert.Contains("n1", SaveGameManager.ViewedNewsItemIds);

			service.AddNewsItem("n2", "Sun", "Sunny", string.Empty, string.Empty);
			// A second unforced LoadNews right after the first sends nothing within 10 frames,
			// even with a new item on the server, because the news held is not yet old.
			OnlineManager.Instance.LoadNews();
			Engine.RunFrames(10);
			Assert.Single(loads);
			// Forcing the load reloads and brings in both items.
			OnlineManager.Instance.LoadNews(true);
			RunUntil(() => loads.Count == 2);
			Assert.Equal(2, OnlineManager.Instance.NewsItems.Count);
		}
	}

	[Fact]
	public void ErrorResultsGiveTheirTermsAndAnExpiredSessionLogsInAgain()
	{
		// Binding to port 0 lets the system pick a free port; once the listener stops, nothing
		// listens there and the login's connection fails.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		StartGame("http://127.0.0.1:" + closedPort);
		SaveGameLeaderboardEntry entry = AddScore("m1", 1200);
		OnlineManager.Instance.Init();
		RunUntil(() => !OnlineManager.Instance.IsLoggingIn);
		Assert.False(OnlineManager.Instance.IsLoggedIn);
		Assert.Equal(OnlineClient.Result.ConnectionFailed, OnlineManager.Instance.LastLoginError);
		Assert.Equal("ONLINE_ERROR_CONNECTION_FAILED", OnlineClient.GetDisplayErrorMessage(OnlineManager.Instance.LastLoginError));
		// The score added before the failed login stays unsubmitted, and ConnectionFailed maps to
		// its own display key.
		Assert.False(entry.IsSubmitted);

		using (StandInServer server = new StandInServer())
		{
			StartGame(server.BaseUrl);
			LogIn();
			int loggedIn = 0;
			OnlineManager.Instance.LoggedIn += () => loggedIn++;
			// An invalid session token makes the next request come back NotLoggedIn; the task
			// keeps that result while the manager logs in once more on its own, so LoggedIn fires
			// once and the manager ends logged in.
			OnlineClient.Instance.SessionToken = "expired";
			OnlineTask_SubmitHighScore task = new OnlineTask_SubmitHighScore("m1", 1300, Difficulty.Easy, string.Empty);
			OnlineManager.Instance.AddTask(task, null);
			RunUntil(IsIdle);
			Assert.Equal(OnlineClient.Result.NotLoggedIn, task.LastResult);
			Assert.Equal("ONLINE_ERROR_NOT_LOGGED_IN", OnlineClient.GetDisplayErrorMessage(task.LastResult));
			Assert.Equal(1, loggedIn);
			Assert.True(OnlineManager.Instance.IsLoggedIn);
		}
	}

	[Fact]
	public void TheStoreStaysUnpaid()
	{
		// The engine is reset without starting the game, and StoreManager_None is used directly.
		Engine.Reset();
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
		StoreManager store = new GameObject("StoreManager").AddComponent<StoreManager_None>();
		Item_CoinPack pack = Engine.CreatePrefab("coin_pack").AddComponent<Item_CoinPack>();
		pack.productId = "coins_1000";
		string failure = null;
		bool succeeded = false;
		store.OnPurchaseProductFailed += reason => failure = reason;
		store.OnPurchaseProductSucceeded += (productId, transactionId) => succeeded = true;

		// The product cannot be purchased, and an attempt raises only the failure event, with a
		// non-null reason, and leaves HasPurchased false.
		Assert.False(store.CanPurchaseProduct(pack.productId));
		store.PurchaseProduct(pack);
		Assert.NotNull(failure);
		Assert.False(succeeded);
		Assert.False(store.HasPurchased);
	}
}
