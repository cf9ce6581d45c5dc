/*
 * Checks SaveGameManager and SaveGame without a server. It covers progress saved and read back on
 * a new start in the same folder, and coin, token and item changes keyed by a transaction id
 * applying once. It also covers a downloaded copy taking in a local one through ApplyLocalChanges,
 * the compressed bytes, a corrupt file, and a mission's ten-entry board with its dummy and medal
 * scores. Each test calls StartGame, which resets the engine and adds a new SaveGameManager that
 * loads from the folder given or from a new temp folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The save document as the game uses it through SaveGameManager: saving and loading, coins by
/// transaction, merging a downloaded copy, the compressed form and the leaderboards.
/// </summary>
public class SaveGameTests
{
	/// <summary>A fresh engine and save game in the data folder (a new one when null); returns the folder.</summary>
	static string StartGame(string dataPath = null)
	{
		// Reset comes before the data path is set so the new SaveGameManager reads this start's
		// folder; the Guid keeps each new folder apart.
		Engine.Reset();
		Engine.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "savegame-" + Guid.NewGuid().ToString("N"));
		new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
		return Engine.DataPath;
	}

	static SaveGameLeaderboardEntry Entry(int score, string playerName = "Ann")
	{
		// Entries are on Easy with no extra data and a fixed avatar, so only the score, and the
		// name when given, differ.
		return SaveGameManager.GenerateLeaderboardEntry("avatar", playerName, score, Difficulty.Easy, string.Empty);
	}

	[Fact]
	public void SavedProgressLoadsBackOnTheNextStart()
	{
		string folder = StartGame();
		SaveGameManager.AddCoins(100, "gift-1");
		SaveGameManager.AddCoinsToCurrentDevice(25);
		SaveGameManager.AddTokens(3, "gift-2");
		SaveGameManager.BuyItem(40, "board_red", 1, "buy-1");
		SaveGameManager.SetProperty("runs", 7);
		SaveGameManager.SetString("motto", "go");
		SaveGameManager.SetChallengeValue("jump", 4);
		SaveGameManager.SetChallengeIsFinalised("jump", true);
		SaveGameManager.CreateMission("m1", LeaderboardUnits.Point, LeaderboardSorting.Descending);
		SaveGameManager.SetMedalIsFinalised("m1", "gold", true);
		SaveGameManager.AddLeaderboardEntry("m1", SaveGameManager.GenerateLeaderboardEntry("avatar", "Ann", 1200, Difficulty.Hard, "x1"));
		SaveGameManager.UpdateBestDistance("m1", 350);
		SaveGameManager.AddPendingReward("reward-1", "board_blue", 1, "news");
		SaveGameManager.AddFriend("p2", "Bob");
		SaveGameManager.MarkNewsItemViewed("news-1");
		SaveGameManager.Save();
		// Save clears IsModified, and the reload below starts unmodified too.
		Assert.False(SaveGameManager.IsModified);

		StartGame(folder);
		Assert.False(SaveGameManager.IsModified);
		// 85 = 100 from gift-1 + 25 booked to this device - 40 paid for board_red.
		Assert.Equal(85, SaveGameManager.Coins);
		Assert.Equal(3, SaveGameManager.Tokens);
		Assert.Equal(1, SaveGameManager.GetItem("board_red").Count);
		Assert.Equal(7, SaveGameManager.GetProperty("runs"));
		Assert.Equal("go", SaveGameManager.GetString("motto"));
		Assert.Equal(4, SaveGameManager.GetChallengeValue("jump"));
		Assert.True(SaveGameManager.GetChallengeIsFinalised("jump"));
		Assert.True(SaveGameManager.GetMedalIsFinalised("m1", "gold"));
		SaveGameLeaderboardEntry entry = (SaveGameLeaderboardEntry)SaveGameManager.GetLeaderboard("m1").GetEntry(0);
		Assert.Equal(1200, entry.Score);
		Assert.Equal(Difficulty.Hard, entry.Difficulty);
		Assert.Equal("x1", entry.ExtraData);
		Assert.Equal(350, SaveGameManager.GetBestDistance("m1"));
		Assert.True(SaveGameManager.HasPendingReward("reward-1"));
		// Friends holds only p2 after the reload.
		Assert.Equal("p2", Assert.Single(SaveGameManager.Friends).id);
		Assert.Contains("news-1", SaveGameManager.ViewedNewsItemIds);
	}

	[Fact]
	public void CoinsTokensAndItemsApplyOncePerTransactionId()
	{
		StartGame();
		SaveGameManager.AddCoins(100, "gift-1");
		SaveGameManager.AddCoins(100, "gift-1");
		SaveGameManager.AddTokens(5, "gift-2");
		SaveGameManager.AddTokens(5, "gift-2");
		// A repeated transaction id is ignored: gift-1 twice gives 100 coins, and gift-2 twice
		// gives 5 tokens.
		Assert.Equal(100, SaveGameManager.Coins);
		Assert.Equal(5, SaveGameManager.Tokens);

		// Without an id every call counts.
		SaveGameManager.AddCoins(10);
		SaveGameManager.AddCoins(10);
		SaveGameManager.RemoveCoins(30);
		SaveGameManager.RemoveTokens(2);
		// 100 + 10 + 10 - 30 = 90 coins; 5 - 2 = 3 tokens.
		Assert.Equal(90, SaveGameManager.Coins);
		Assert.Equal(3, SaveGameManager.Tokens);

		SaveGameManager.BuyItem(50, "magnet", 2, "buy-1");
		SaveGameManager.BuyItem(50, "magnet", 2, "buy-1");
		SaveGameManager.ConsumeItem("magnet");
		// buy-1 repeated charges 50 and gives 2 magnets only once; after one is consumed, 40 coins
		// and 1 magnet are left.
		Assert.Equal(40, SaveGameManager.Coins);
		Assert.Equal(1, SaveGameManager.GetItem("magnet").Count);

		// A reward whose transaction is already applied does not wait again.
		SaveGameManager.AddPendingReward("gift-1", "magnet", 1, "news");
		// The id gift-1 was used for coins, and it still blocks a reward with the same id.
		Assert.False(SaveGameManager.HasPendingRewards());
	}

	[Fact]
	public void MergeTakesTheLocalChangesIntoTheDownloadedCopy()
	{
		StartGame();
		// The server's copy, partly earned on another device.
		SaveGame downloaded = new SaveGame();
		// The device id is swapped so that 40 coins are booked to another device in the downloaded
		// copy, then restored so the 5 after it are this device's.
		string device = SystemInfo.deviceUniqueIdentifier;
		SystemInfo.deviceUniqueIdentifier = "other-device";
		downloaded.AddCoinsToCurrentDevice(40);
		SystemInfo.deviceUniqueIdentifier = device;
		// This device's record as last uploaded; the local one has moved on since.
		downloaded.AddCoinsToCurrentDevice(5);
		downloaded.AddCoins(100, "gift-1");
		downloaded.SetProperty("runs", 9);
		downloaded.SetChallengeValue("jump", 5);
		downloaded.CreateMission("m1", LeaderboardUnits.Point, LeaderboardSorting.Descending);
		downloaded.CreateMedal("m1", "gold");
		downloaded.AddLeaderboardEntry("m1", Entry(900));
		downloaded.AddPendingReward("reward-1", "magnet", 1, "news");

		SaveGameManager.AddCoins(100, "gift-1");
		SaveGameManager.AddCoins(30, "gift-2");
		SaveGameManager.AddCoinsToCurrentDevice(20);
		SaveGameManager.SetProperty("runs", 4);
		SaveGameManager.SetProperty("wins", 1);
		SaveGameManager.SetChallengeValue("jump", 3);
		SaveGameManager.SetChallengeIsFinalised("jump", true);
		SaveGameManager.SetChallengeValue("spin", 2);
		SaveGameManager.CreateMission("m1", LeaderboardUnits.Point, LeaderboardSorting.Descending);
		SaveGameManager.SetMedalIsFinalised("m1", "gold", true);
		SaveGameManager.SetMedalIsFinalised("m1", "silver", true);
		SaveGameManager.AddLeaderboardEntry("m1", Entry(1500));
		SaveGameManager.UpdateBestDistance("m1", 300);
		SaveGameManager.BuyItem(0, "magnet", 1, "reward-1");
		SaveGameManager.AddPendingReward("reward-2", "magnet", 1, "news");

		downloaded.ClearIsModified();
		downloaded.ApplyLocalChanges(SaveGameManager.CurrentSaveGame);
		Assert.True(downloaded.IsModified);
		// 190 = 100 for gift-1, held by both and counted once, + 30 for gift-2 + 40 from the other
		// device + 20 from this device's local record, which replaces the 5 last uploaded.
		Assert.Equal(190, downloaded.Coins);
		// runs stays 9 and jump stays 5 against the local 4 and 3, while wins, spin, the finalised
		// flags and the silver medal, which only the local copy holds, are taken in.
		Assert.Equal(9, downloaded.GetProperty("runs"));
		Assert.Equal(1, downloaded.GetProperty("wins"));
		Assert.Equal(5, downloaded.GetChallengeValue("jump"));
		Assert.True(downloaded.GetChallengeIsFinalised("jump"));
		Assert.Equal(2, downloaded.GetChallengeValue("spin"));
		Assert.True(downloaded.GetMedalIsFinalised("m1", "gold"));
		Assert.True(downloaded.GetMedalIsFinalised("m1", "silver"));
		// The two boards join into two entries, with 1500 first under descending sorting; the best
		// distance of 300 comes from the local copy.
		Assert.Equal(2, downloaded.GetLeaderboard("m1").EntryCount);
		Assert.Equal(1500, downloaded.GetLeaderboard("m1").GetEntry(0).Score);
		Assert.Equal(300, downloaded.GetBestDistance("m1"));
		// reward-1 is dropped because the local copy applied transaction reward-1 through BuyItem,
		// which gave the one magnet; reward-2 exists only locally and stays pending.
		Assert.False(downloaded.HasPendingReward("reward-1"));
		Assert.True(downloaded.HasPendingReward("reward-2"));
		Assert.Equal(1, downloaded.GetItem("magnet").Count);

		// The same local copy again adds nothing, so there is nothing to upload.
		downloaded.ClearIsModified();
		downloaded.ApplyLocalChanges(SaveGameManager.CurrentSaveGame);
		Assert.False(downloaded.IsModified);
		Assert.Equal(190, downloaded.Coins);

		// A mission the download lacks is taken as a copy: its medal and scores change there alone.
		SaveGameManager.CreateMission("m2", LeaderboardUnits.Point, LeaderboardSorting.Descending);
		SaveGameManager.CreateMedal("m2", "bronze");
		SaveGameManager.AddLeaderboardEntry("m2", Entry(700));
		downloaded.ApplyLocalChanges(SaveGameManager.CurrentSaveGame);
		// Finalising the medal and marking the score in the downloaded copy leaves the local
		// mission unchanged.
		downloaded.SetMedalIsFinalised("m2", "bronze", true);
		downloaded.SetHighScoreSubmitted("m2", 700);
		Assert.False(SaveGameManager.CurrentSaveGame.GetMedalIsFinalised("m2", "bronze"));
		Assert.False(((SaveGameLeaderboardEntry)SaveGameManager.CurrentSaveGame.GetLeaderboard("m2").GetEntry(0)).IsSubmitted);
	}

	[Fact]
	public void CompressedBytesLoadAndAnUnreadableFileStartsEmpty()
	{
		string folder = StartGame();
		SaveGameManager.AddCoins(70, "gift-1");
		SaveGameManager.SetProperty("runs", 3);
		// The id is set so the copy must carry it through the compressed bytes.
		SaveGameManager.CurrentSaveGame.SetId("p000001");

		string path = Path.Combine(folder, "upload.savegame");
		// CompressedBytes written to a file load through the same Load as a plain save.
		File.WriteAllBytes(path, SaveGameManager.CurrentSaveGame.CompressedBytes);
		SaveGame copy = new SaveGame();
		Assert.True(copy.Load(path));
		Assert.Equal("p000001", copy.Id);
		Assert.Equal(70, copy.Coins);
		Assert.Equal(3, copy.GetProperty("runs"));

		// Truncated JSON written over data/default.savegame cannot be read, so the next start
		// begins with 0 coins and no id instead of failing.
		File.WriteAllText(Path.Combine(folder, "data", "default.savegame"), "{ \"id\": ");
		StartGame(folder);
		Assert.Equal(0, SaveGameManager.Coins);
		Assert.Equal(string.Empty, SaveGameManager.CurrentSaveGame.Id);
	}

	[Fact]
	public void SavedBoardKeepsTheBestTenUnderItsSorting()
	{
		StartGame();
		SaveGameManager.CreateMission("race", LeaderboardUnits.Second, LeaderboardSorting.Ascending);
		// On an ascending board lower is better; the ten scores of 1000 to 10000 fill it and are
		// all accepted.
		for (int i = 1; i <= 10; i++)
		{
			Assert.True(SaveGameManager.AddLeaderboardEntry("race", Entry(i * 1000)));
		}
		LeaderboardGroup group = new LeaderboardGroup("race", null, "Race", "icon", LeaderboardUnits.Second, LeaderboardSorting.Ascending);
		// With no mission given, the group reads its personal best from the saved board: 1000, the
		// lowest.
		Assert.Equal(1000, group.PersonalBestScore);

		// Slower than all ten: dropped. Faster: kept first, and the personal best.
		Assert.False(SaveGameManager.AddLeaderboardEntry("race", Entry(10500)));
		Assert.True(SaveGameManager.AddLeaderboardEntry("race", Entry(500)));
		SaveGameLeaderboard board = SaveGameManager.GetLeaderboard("race");
		Assert.Equal(10, board.EntryCount);
		Assert.Equal(500, board.GetEntry(0).Score);
		Assert.Equal(9000, board.GetEntry(9).Score);
		// The group keeps its personal best until RefreshPersonalBest reads the board again.
		group.RefreshPersonalBest();
		Assert.Equal(500, group.PersonalBestScore);

		// On a full board a score must beat an entry; a tie does not.
		Assert.True(board.IsHighScore(8999, SaveGameLeaderboard.MaxEntries));
		Assert.False(board.IsHighScore(9000, SaveGameLeaderboard.MaxEntries));

		// The mission now counting points: the board turns round.
		SaveGameManager.CreateMission("race", LeaderboardUnits.Point, LeaderboardSorting.Descending);
		Assert.Equal(9000, board.GetEntry(0).Score);
		Assert.True(board.IsHighScore(501, SaveGameLeaderboard.MaxEntries));
		Assert.False(board.IsHighScore(500, SaveGameLeaderboard.MaxEntries));
	}

	[Fact]
	public void GroupBoardMixesSavedDummyAndUnfinalisedMedalScores()
	{
		StartGame();
		Mission mission = Engine.CreatePrefab("slalom").AddComponent<Mission_Singleplayer>();
		mission.dummyScores = new[]
		{
			new Mission.DummyScore { displayName = "Penguin", score = 850, iconName = "penguin" },
			new Mission.DummyScore { displayName = "Yeti", score = 50, iconName = "yeti" },
		};
		foreach (string medalName in new[] { "gold", "silver" })
		{
			GameObject child = Engine.CreatePrefab(medalName);
			child.transform.SetParent(mission.transform, false);
			MissionMedal medal = child.AddComponent<MissionMedal>();
			// Gold is worth 1000 and silver 500.
			medal.score = medalName == "gold" ? 1000 : 500;
			mission.medals.Add(medal);
		}
		SaveGameManager.CreateMission("slalom", LeaderboardUnits.Point, LeaderboardSorting.Descending);
		// Silver is finalised, so only gold's medal score is mixed into the board.
		mission.medals[1].IsFinalised = true;
		for (int score = 100; score <= 900; score += 100)
		{
			SaveGameManager.AddLeaderboardEntry("slalom", Entry(score));
		}

		// Sorted together, the entries are gold 1000, saved 900, Penguin 850, then saved 800 down
		// to 200, cut at ten; saved 100 and Yeti's 50 fall off.
		LeaderboardGroup group = new LeaderboardGroup("slalom", mission, "Slalom", "icon", LeaderboardUnits.Point, LeaderboardSorting.Descending);
		ILeaderboard board = group.GetLocalLeaderboard();
		Assert.Equal(10, board.EntryCount);
		Assert.Equal(LeaderboardEntryCategory.Medal, board.GetEntry(0).Category);
		Assert.Equal(1000, board.GetEntry(0).Score);
		Assert.Equal(LeaderboardEntryCategory.Dummy, board.GetEntry(2).Category);
		Assert.Equal(850, board.GetEntry(2).Score);
		Assert.Equal(200, board.GetEntry(9).Score);
		// The personal best counts saved scores alone: 900, not the medal's 1000.
		Assert.Equal(900, group.PersonalBestScore);

		SaveGameManager.AddLeaderboardEntry("slalom", Entry(1200));
		// After the refresh the new saved 1200 becomes the personal best.
		group.RefreshPersonalBest();
		Assert.Equal(1200, group.PersonalBestScore);
	}
}
