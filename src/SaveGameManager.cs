using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static front for one save game held per process. Every member that touches s_saveGame assumes
/// Awake has already run, so calling one earlier throws on a null reference.
/// </summary>
public class SaveGameManager : MonoBehaviour {
	//--------------------------------------------------------------------------------
	// Public Members
	//--------------------------------------------------------------------------------	

	public static Action Synchronised;
	public static Action<string, int> ItemBought;

	//--------------------------------------------------------------------------------
	// Private Members
	//--------------------------------------------------------------------------------	

	private static string s_saveGamePath;
	private static SaveGame s_saveGame;
	/// <summary>
	/// Token from the last download or upload. An empty token makes Synchronise download before it
	/// will upload.
	/// </summary>
	private static string s_saveGameToken;
	private static ProfileMode s_profileMode;
	/// <summary>
	/// Set whenever a local save writes changes and cleared once an upload is queued, so
	/// Synchronise only uploads when there is something new.
	/// </summary>
	private static bool s_requireUploadSaveGame;

	//--------------------------------------------------------------------------------
	// Static Access
	//--------------------------------------------------------------------------------
	public static string DefaultPlayerName = "Sven";
	public static string LocalPlayerNameKey = "local_player_name";
	public static string LocalPlayerAvatarKey = "local_player_avatar";

	//--------------------------------------------------------------------------------

	public static bool IsInstantiated {
		// False until Awake creates the save game. Check this before using the other static
		// members from code that may run earlier.
		get { return !(s_saveGame == null); }
	}

	public static SaveGame CurrentSaveGame {
		get { return s_saveGame; }
	}

	public static bool IsModified {
		get { return s_saveGame.IsModified; }
	}

	public static int Coins {
		get { return s_saveGame.Coins; }
	}

	public static int Tokens {
		get { return s_saveGame.Tokens; }
	}

	public static string LocalPlayerName {
		get {
			string name = PlayerPrefs.GetString(LocalPlayerNameKey);
			return !string.IsNullOrEmpty(name) ? name : DefaultPlayerName;
		}
		// Stored without Unicode surrogates, and written only when the value differs from the
		// stored one.
		set {
			var stripped = StringUtils.StripUnicodeSurrogates(value);
			var nameStored = PlayerPrefs.GetString(SaveGameManager.LocalPlayerNameKey);
			if(stripped != nameStored)
			{
				PlayerPrefs.SetString(SaveGameManager.LocalPlayerNameKey, stripped);
			}
		}
	}

	public static string LocalPlayerAvatarName {
		get { return PlayerPrefs.GetString(LocalPlayerAvatarKey); }
		set {
			PlayerPrefs.SetString(LocalPlayerAvatarKey, value);
		}
	}


	/// <summary>
	/// Falls back to the avatar set's default item when no name is stored or no item in the set
	/// matches the stored name.
	/// </summary>
	public static Item LocalPlayerAvatar {
		get {
			var itemSet = ItemManager.Instance.GetItemSet("avatar");

			string avatarName = LocalPlayerAvatarName;
			if (!string.IsNullOrEmpty(avatarName)) {
				Item item = ListUtils.Find<Item>(itemSet.items, (Item i) => {
					return i.name == avatarName;
				});
				if (item) {
					return item;
				}
			}

			return itemSet.DefaultItem;
		}
		set {
			LocalPlayerAvatarName = value.name;
		}
	}

	public static ProfileMode CurrentProfileMode {
		get { return s_profileMode; }
		set { s_profileMode = value; }
	}

	public static List<SaveGameFriend> Friends {
		get { return s_saveGame.Friends; }
	}
	
	public static List<string> RecentPlayerNames {
		get { return s_saveGame.RecentPlayerNames; }
	}
	
	public static List<string> ViewedNewsItemIds {
		get { return s_saveGame.ViewedNewsItemIds; }
	}
	
	//--------------------------------------------------------------------------------

	public static void AddExternalModification() {
		s_saveGame.AddExternalModification();
	}
	
	//--------------------------------------------------------------------------------
	// Coins & Tokens
	//--------------------------------------------------------------------------------

	public static void AddCoinsToCurrentDevice(int coins) {
		s_saveGame.AddCoinsToCurrentDevice(coins);
	}

	public static void AddTokensToCurrentDevice(int tokens) {
		s_saveGame.AddTokensToCurrentDevice(tokens);
	}

	public static bool HasTransaction(string transactionId) {
		return s_saveGame.HasTransaction(transactionId);
	}

	//--------------------------------------------------------------------------------

	public static void BuyItem(int coinCost, string itemName, int itemCount = 1, string transactionId = "") {
		s_saveGame.BuyItem(coinCost, itemName, itemCount, transactionId);

		if (ItemBought != null) {
			ItemBought(itemName, coinCost);
		}
	}

	public static void ConsumeItem(string itemName, int itemCount = 1) {
		s_saveGame.ConsumeItem(itemName, itemCount);
	}

	public static void AddCoins(int coins, string transactionId = "") {
		s_saveGame.AddCoins(coins, transactionId);
	}

	public static void RemoveCoins(int coins) {
		s_saveGame.RemoveCoins(coins);
	}

	public static void AddTokens(int tokens, string transactionId = "") {
		s_saveGame.AddTokens(tokens, transactionId);
	}

	public static void RemoveTokens(int tokens) {
		s_saveGame.RemoveTokens(tokens);
	}

	//--------------------------------------------------------------------------------

	public static void SetProperty(string key, int value) {
		s_saveGame.SetProperty(key, value);
	}

	public static int GetProperty(string key) {
		return s_saveGame.GetProperty(key);
	}

	public static int GetProperty(string key, int defaultValue) {
		return s_saveGame.GetProperty(key, defaultValue);
	}

	public static bool HasProperty(string key) {
		return s_saveGame.HasProperty(key);
	}

	public static void DeleteProperty(string key) {
		s_saveGame.DeleteProperty(key);
	}

	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	private static void LocalLog(string log) {
	}

	//--------------------------------------------------------------------------------

	public static void SetString(string key, string value) {
		s_saveGame.SetString(key, value);
	}

	public static string GetString(string key) {
		return s_saveGame.GetString(key);
	}

	public static string GetString(string key, string defaultValue) {
		return s_saveGame.GetString(key, defaultValue);
	}

	public static bool HasString(string key) {
		return s_saveGame.HasString(key);
	}

	public static void DeleteString(string key) {
		s_saveGame.DeleteString(key);
	}

	//--------------------------------------------------------------------------------

	public static SaveGameItem GetItem(string itemName) {
		return s_saveGame.GetItem(itemName);
	}

	//--------------------------------------------------------------------------------

	public static void SetChallengeValue(string challengeName, int value) {
		s_saveGame.SetChallengeValue(challengeName, value);
	}

	public static int GetChallengeValue(string challengeName) {
		return s_saveGame.GetChallengeValue(challengeName);
	}

	public static void SetChallengeIsNew(string challengeName, bool isNew) {
		s_saveGame.SetChallengeIsNew(challengeName, isNew);
	}

	public static bool GetChallengeIsNew(string challengeName) {
		return s_saveGame.GetChallengeIsNew(challengeName);
	}

	public static void SetChallengeIsFinalised(string challengeName, bool isFinalised) {
		s_saveGame.SetChallengeIsFinalised(challengeName, isFinalised);
	}

	public static bool GetChallengeIsFinalised(string challengeName) {
		return s_saveGame.GetChallengeIsFinalised(challengeName);
	}

	//--------------------------------------------------------------------------------

	public static void CreateMission(string missionId, LeaderboardUnits units, LeaderboardSorting sorting) {
		s_saveGame.CreateMission(missionId, units, sorting);
	}

	public static void CreateMedal(string missionId, string medalId) {
		s_saveGame.CreateMedal(missionId, medalId);
	}

	public static void SetMedalIsFinalised(string missionId, string medalId, bool isFinalised) {
		s_saveGame.SetMedalIsFinalised(missionId, medalId, isFinalised);
	}

	public static bool GetMedalIsFinalised(string missionId, string medalId) {
		return s_saveGame.GetMedalIsFinalised(missionId, medalId);
	}

	public static void SetStartingMountIsFinalised(string missionId, string medalId, bool isFinalised) {
		s_saveGame.SetStartingMountIsFinalised(missionId, medalId, isFinalised);
	}

	public static bool GetStartingMountIsFinalised(string missionId, string medalId) {
		return s_saveGame.GetStartingMountIsFinalised(missionId, medalId);
	}

	//--------------------------------------------------------------------------------

	public static int GetMissionRating(string missionId) {
		return s_saveGame.GetMissionRating(missionId);
	}

	public static void SetMissionRating(string missionId, int rating) {
		s_saveGame.SetMissionRating(missionId, rating);
	}

	public static void SetMissionRatingSubmitted(string missionId, int rating) {
		s_saveGame.SetMissionRatingSubmitted(missionId, rating);
	}

	//--------------------------------------------------------------------------------

	public static SaveGameLeaderboard GetLeaderboard(string missionId) {
		return s_saveGame.GetLeaderboard(missionId);
	}

	/// <summary>
	/// Builds a dash-separated extra-data string for a leaderboard score. The checksum uses
	/// coarsened values: distance rounded down to hundreds, time floored, coins rounded down to
	/// tens and score divided by 1000. For example, score 12345, distance 2567, time 61.8, coins
	/// 47, photos 2 and maxCombo 3 give 12+2500+61+40+2+3 = 2618, written as hex A3A.
	/// </summary>
	public static string GenerateScoreExtraData(int score, int distance, float time, int coins, int photos, bool usedSecondChance, int startingMountIndex, int maxCombo, Difficulty difficulty) {
		int distance_  = distance / 100 * 100;
		int time_      = Mathf.FloorToInt(time);
		int coins_     = coins / 10 * 10;
		int score_     = score / 1000;
		int photos_    = photos;
		int maxCombo_  = maxCombo;

		int checksum   = score_ + distance_ + time_ + coins_ + photos_ + maxCombo;
		// Fields after the leading "1" are hex, and the version is appended last. The score
		// remainder is glued to the difficulty field with no dash in between.
		string version = AppInfo.Version;

		return "1"
		     + checksum.ToString("X")  + "-"
		     + distance.ToString("X")  + "-"
		     + time_.ToString("X")     + "-"
		     + coins.ToString("X")     + "-"
		     + photos.ToString("X")    + "-"
		     + (usedSecondChance ? "S" : "N") + "-"
		     + startingMountIndex.ToString("X") + "-"
		     + maxCombo.ToString("X")  + "-"
		     + ((int)difficulty).ToString("X")
		     + (score % 65450).ToString("X") // Ignored by checksum
		     + "-" + version;
	}

	public static SaveGameLeaderboardEntry GenerateLeaderboardEntry(string iconName, string playerName, int score, Difficulty difficulty, string extraData) {
		return new SaveGameLeaderboardEntry(iconName, playerName, score, difficulty, extraData);
	}

	public static bool AddLeaderboardEntry(string missionId, SaveGameLeaderboardEntry entry) {
		return s_saveGame.AddLeaderboardEntry(missionId, entry);
	}

	//--------------------------------------------------------------------------------

	public static void SetHighScoreSubmitted(string missionId, int score) {
		s_saveGame.SetHighScoreSubmitted(missionId, score);
	}

	//--------------------------------------------------------------------------------

	public static void UpdateBestDistance(string missionId, int distance) {
		s_saveGame.UpdateBestDistance(missionId, distance);
	}

	public static int GetBestDistance(string missionId) {
		return s_saveGame.GetBestDistance(missionId);
	}

	//--------------------------------------------------------------------------------

	public static void AddFriend(string playerId, string playerName) {
		s_saveGame.AddFriend(playerId, playerName);
	}

	public static void RemoveFriend(string playerId) {
		s_saveGame.RemoveFriend(playerId);
	}

	public static void AddRecentPlayerName(string playerName) {
		s_saveGame.AddRecentPlayerName(playerName);
	}

	//--------------------------------------------------------------------------------

	public static void MarkNewsItemViewed(string newsItemId) {
		s_saveGame.MarkNewsItemViewed(newsItemId);
	}

	//--------------------------------------------------------------------------------

	public static bool HasPendingRewards() {
		return s_saveGame.HasPendingRewards();
	}

	public static List<SaveGamePendingReward> GetPendingRewards() {
		return s_saveGame.GetPendingRewards();
	}

	public static bool HasPendingReward(string transactionId) {
		return s_saveGame.HasPendingReward(transactionId);
	}

	public static void AddPendingReward(string transactionId, string itemName, int itemCount, string reason) {
		s_saveGame.AddPendingReward(transactionId, itemName, itemCount, reason);
	}

	public static void RemovePendingReward(string transactionId) {
		s_saveGame.RemovePendingReward(transactionId);
	}

	//--------------------------------------------------------------------------------

	public static void SetProfileString(string key, string value) {
		if (s_profileMode == ProfileMode.Persistent) {
			PlayerPrefs.SetString(key, value);
		}
	}

	public static string GetProfileString(string key) {
		return PlayerPrefs.GetString(key);
	}

	//--------------------------------------------------------------------------------

	public static string GenerateUniqueTransactionId(string prefix) {
		return s_saveGame.GenerateUniqueTransactionId(prefix);
	}

	//--------------------------------------------------------------------------------

	public static void Synchronise(bool forceDownload = false) {
		Save();

		if (!forceDownload && !string.IsNullOrEmpty(s_saveGameToken)) {
			if (s_requireUploadSaveGame) {
				UploadSaveGame();
			}
		} else {
			DownloadSaveGame();
		}
	}

	/// <summary>
	/// The token is cleared so the next Synchronise downloads again instead of uploading over the
	/// account.
	/// </summary>
	public static void DeleteAll() {
		s_saveGame.ClearAll();
		s_saveGame.AddExternalModification();

		s_saveGameToken = string.Empty;

		Save();
	}

	//--------------------------------------------------------------------------------

	private static void DownloadSaveGame() {
		// Only one download is queued at a time. Pending uploads are dropped because the download
		// result replaces the local save game.
		if (OnlineManager.Instance.FindTask<OnlineTask_DownloadSaveGame>() == null) {
			OnlineManager.Instance.AddTask(new OnlineTask_DownloadSaveGame(), OnDownloadSaveGameTaskFinished);
		}

		OnlineManager.Instance.RemoveAllTasks<OnlineTask_UploadSaveGame>();
	}

	private static void UploadSaveGame() {
		// The flag is cleared only when a new upload is actually queued, so a call made while an
		// upload is already pending keeps it set.
		if (OnlineManager.Instance.FindTask<OnlineTask_UploadSaveGame>() == null) {
			s_requireUploadSaveGame = false;
			OnlineManager.Instance.AddTask(new OnlineTask_UploadSaveGame (s_saveGameToken), OnUploadSaveGameTaskFinished);
		}
	}

	//--------------------------------------------------------------------------------

	private static void UpdateProfile() {
		// Don't want to do this if items are not currently loaded to ensure synchs of loaded items has full set
		if (!ItemManager.Instance.IsLoaded){
			return;
		} 

		if (OnlineManager.Instance.FindTask<OnlineTask_UpdateProfile>() == null) {
			OnlineManager.Instance.AddTask(new OnlineTask_UpdateProfile(), OnUpdateProfileTaskFinished);
		}
	}

	private static void OnUpdateProfileTaskFinished(OnlineTask task) {
		if (task.LastResult == OnlineClient.Result.OK) {
			OnlineManager.Instance.SetPlayer(((OnlineTask_UpdateProfile)task).UpdatedPlayer);
		}
	}

	//--------------------------------------------------------------------------------

	private static void OnDownloadSaveGameTaskFinished(OnlineTask task) {
		if (task.LastResult == OnlineClient.Result.OK) {
			try {
				OnlineTask_DownloadSaveGame download = (OnlineTask_DownloadSaveGame)task;
				SaveGame downloadedSaveGame = download.SaveGame;

				// A downloaded save with no id takes the local id, or the online player's id if
				// the local save has none either.
				if (string.IsNullOrEmpty(downloadedSaveGame.Id)) {
					if (string.IsNullOrEmpty(s_saveGame.Id)) {
						downloadedSaveGame.SetId(OnlineManager.Instance.Player.id);
					} else {
						downloadedSaveGame.SetId(s_saveGame.Id);
					}
				}
				
				switch (download.MergeMode) {
					case SaveGameMergeMode.Normal:    MergeLocalWithDownloadedSaveGame(download); break;
					case SaveGameMergeMode.Overwrite: OverwriteLocalWithDownloadedSaveGame(download); break;
				}
			} catch (Exception) {
			}
		}
	}

	/// <summary>
	/// Starts from the downloaded copy with its modified flag cleared, so IsModified afterwards
	/// means only that local changes added something.
	/// </summary>
	private static void MergeLocalWithDownloadedSaveGame(OnlineTask_DownloadSaveGame task) {
		SaveGame downloadedSaveGame = task.SaveGame;
		downloadedSaveGame.ClearIsModified();
		
		downloadedSaveGame.ApplyLocalChanges(s_saveGame);
		bool needsToBeUploaded = downloadedSaveGame.IsModified;

		// A local save that never had an id has never been linked to the account, so it is
		// uploaded regardless.
		if (string.IsNullOrEmpty(s_saveGame.Id)) {
			needsToBeUploaded = true;
		}
		
		s_saveGame = downloadedSaveGame;
		s_saveGame.AddExternalModification();

		s_saveGame.Save(s_saveGamePath);
		s_saveGameToken = task.Token;

		// The merge result is uploaded only when it holds local changes. Managers are reloaded and
		// Synchronised is raised after every merge.
		if (needsToBeUploaded) {
			UploadSaveGame();
		}
		
		Singleton<RankManager>.Instance.Load();
		
		if (ItemManager.Instance.IsLoaded) {
			ItemManager.Instance.Load(false);
			ItemManager.Instance.RefreshCurrentCosts();

			// Locked items are unequipped only when no mission is running or stopped, so a run
			// in progress keeps its gear.
			if (!Mission.Instance || !Mission.Instance.IsRunningOrStopped) {
				ItemManager.Instance.UnequipLockedItems();
			}

			if (!Mission.Instance || !Mission.Instance.IsRunningOrStopped) {
				Singleton<MissionManager>.Instance.Load();
			}
		}
		
		if (Synchronised != null) {
			Synchronised();
		}
	}
	
	/// <summary>
	/// Replaces local progress completely: it cancels every queued online task, reloads all
	/// managers and returns to the hub.
	/// </summary>
	private static void OverwriteLocalWithDownloadedSaveGame(OnlineTask_DownloadSaveGame task) {
		s_saveGame = task.SaveGame;
		s_saveGame.AddExternalModification();

		s_saveGame.Save(s_saveGamePath);
		s_saveGameToken = task.Token;
		
		OnlineManager.Instance.RemoveAllTasks<OnlineTask>();

		Singleton<RankManager>.Instance.Load();

		ItemManager.Instance.Load(true);
		ItemManager.Instance.RefreshCurrentCosts();

		Singleton<MissionManager>.Instance.Load();
		Singleton<LeaderboardManager>.Instance.ClearCachedData();
		
		GUIScreen.Get<GUIScreen_TitleLoad>().ShowAndTranisitionToHub();
	}

	//--------------------------------------------------------------------------------

	private static void OnUploadSaveGameTaskFinished(OnlineTask task) {
		if (task.LastResult == OnlineClient.Result.OK) {
			OnlineTask_UploadSaveGame upload = (OnlineTask_UploadSaveGame)task;
			s_saveGameToken = upload.Token;

			UpdateProfile();
		} else {
			// A failed upload leaves the upload pending. On a data conflict a download runs, and
			// its merge result is uploaded again.
			s_requireUploadSaveGame = true;
			
			if (task.LastResult == OnlineClient.Result.DataConflict) {
				DownloadSaveGame();
			}
		}
	}

	//--------------------------------------------------------------------------------

	public static void Save() {
		if (s_saveGame.Save(s_saveGamePath)) {
			s_requireUploadSaveGame = true;
		}
	}

	//--------------------------------------------------------------------------------

	private void OnLoggedIn() {
		DownloadSaveGame();
		s_saveGame.SubmitHighScores();
		s_saveGame.SubmitMissionRatings();
	}

	//--------------------------------------------------------------------------------

	private void Awake() {
		DontDestroyOnLoad(gameObject);

		s_saveGame = new SaveGame();
		
		string path = Application.persistentDataPath;
		// The path helper is there only on Android; elsewhere its class throws.
		try {
			using (AndroidJavaClass pathUtils = new AndroidJavaClass ("com.altedor.shared.PathUtils")) {
				path = pathUtils.CallStatic<string>("getDataPath", "data");
			}
		} catch (Exception) {
		}
		
		s_saveGamePath = path + "/default.savegame";
		s_saveGame.Load(s_saveGamePath);
	}

	private void Start() {
		OnlineManager.Instance.LoggedIn += OnLoggedIn;
	}

	//--------------------------------------------------------------------------------

	public enum ProfileMode {
		Persistent = 0,
		Temporary  = 1,
	}
}
