using UnityEngine;

/// <summary>
/// Utility class for managing a leaderboard for a given mission.
/// </summary>
public class LeaderboardGroup
{
	public delegate void LocalLeaderboardLoadedDelegate (ILeaderboard leaderboard);
	public delegate void FriendsLeaderboardLoadedDelegate (OnlineLeaderboard leaderboard, ILeaderboardEntry personalBest, OnlineClient.Result result);
	public delegate void GlobalLeaderboardLoadedDelegate (OnlineLeaderboard leaderboard, ILeaderboardEntry personalBest, int predictedRank, OnlineClient.Result result);

	/// <summary>
	/// Loading runs in order: friends, then predicted rank, then global. Code compares states with
	/// &lt; and &gt;, so this order must be kept.
	/// </summary>
	enum LoadState
	{
		None,
		LoadingFriends,
		LoadedFriends,
		LoadingPredictedRank,
		LoadedPredictedRank,
		LoadingGlobal
	}

	string m_missionId;
	Mission m_missionPrefab;
	string m_name;
	string m_iconName;
	LeaderboardUnits m_units;
	LeaderboardSorting m_sorting;
	ILeaderboard m_localLeaderboard;
	OnlineLeaderboard m_friendsLeaderboard;
	ILeaderboardEntry m_personalBest;
	int m_predictedRank;
	OnlineLeaderboard m_globalLeaderboard;
    LoadState m_loadState = LoadState.None;
    bool m_clearPredictedRankCache;

	public LocalLeaderboardLoadedDelegate LocalLeaderboardLoaded;
	public FriendsLeaderboardLoadedDelegate FriendsLeaderboardLoaded;
	public GlobalLeaderboardLoadedDelegate GlobalLeaderboardLoaded;

	public LeaderboardGroup (string missionId, Mission missionPrefab, string name, string iconName, LeaderboardUnits units, LeaderboardSorting sorting) {
		m_missionId = missionId;
		m_missionPrefab = missionPrefab;
		m_name = name;
		m_iconName = iconName;
		m_units = units;
		m_sorting = sorting;

		// Both online boards report back into this group through callbacks, which drive the load
		// state.
		m_friendsLeaderboard = new OnlineLeaderboard(missionId, units, LeaderboardScope.Friends, OnFriendsLeaderboardLoaded);
		m_globalLeaderboard = new OnlineLeaderboard(missionId, units, LeaderboardScope.Global, OnGlobalLeaderboardLoaded);

		RefreshPersonalBest();
	}

	public string MissionId {
		get { return m_missionId; }
	}

	public string Name {
		get { return m_name; }
	}

	public string IconName {
		get { return m_iconName; }
	}

	public LeaderboardUnits Units {
		get { return m_units; }
	}

	public LeaderboardSorting Sorting {
		get { return m_sorting; }
	}

	public int PersonalBestScore {
		get { return (m_personalBest != null) ? m_personalBest.Score : 0; }
	}

	/// <summary>
	/// Loads the leaderboard with a specific scope (local, online, etc).
	/// </summary>
	/// <param name="scope">Scope.</param>
	public void LoadLeaderboard (LeaderboardScope scope) {
		switch (scope) {
		case LeaderboardScope.Friends:
			// Once friends have loaded, the cached board is handed back immediately instead of
			// reloading.
			if (m_loadState > LoadState.LoadingFriends) {
				if (FriendsLeaderboardLoaded != null)
					FriendsLeaderboardLoaded(m_friendsLeaderboard, m_personalBest, OnlineClient.Result.OK);
			} else {
				LoadNext();
			}
			break;
		case LeaderboardScope.Global:
			// Global only starts a new chain from None or LoadedFriends; the chain itself
			// continues on to global after friends and rank.
			if (m_loadState == LoadState.None) {
				m_loadState = LoadState.LoadingFriends;
				m_friendsLeaderboard.Load();
			} else if (m_loadState == LoadState.LoadedFriends) {
				LoadPredictedRank();
			}
			break;
		default:
			if (LocalLeaderboardLoaded != null)
				LocalLeaderboardLoaded(GetLocalLeaderboard());
			break;
		}
	}

	/// <summary>
	/// Gets the local leaderboard.
	/// </summary>
	/// <returns>The local leaderboard.</returns>
	public ILeaderboard GetLocalLeaderboard () {
		if (m_localLeaderboard == null)
			m_localLeaderboard = GenerateLocalLeaderboard();
		return m_localLeaderboard;
	}

	/// <summary>
	/// Clears the generated local leaderboard.
	/// </summary>
	public void ClearGeneratedLocalLeaderboard () {
        m_localLeaderboard = null;
    }

    /// <summary>
    /// Clears any existing loaded leaderboard data.
    /// </summary>
    public void ClearCachedData() {
		ClearGeneratedLocalLeaderboard();

		if (m_friendsLeaderboard != null)
			m_friendsLeaderboard.ClearCachedData();
		if (m_globalLeaderboard != null)
			m_globalLeaderboard.ClearCachedData();
		m_personalBest = null;
		RefreshPersonalBest();

		// Resetting to None and flagging the rank cache makes the next load fetch everything
		// again, including a fresh rank prediction.
		m_loadState = LoadState.None;
		m_clearPredictedRankCache = true;
	}

    /// <summary>
    /// Finds the personal best entry from local and online results.
    /// </summary>
	public void RefreshPersonalBest () {
		var leaderboard = SaveGameManager.GetLeaderboard(m_missionId);
		if (leaderboard != null && leaderboard.EntryCount > 0) {
			var entry = (SaveGameLeaderboardEntry)leaderboard.GetEntry(0);
			// Save-game entry 0 is taken as the best; it only replaces an online personal best
			// when strictly better.
			if (m_personalBest == null || (LeaderboardUtils.IsScoreBetter(m_sorting, entry.Score, m_personalBest.Score)))
				m_personalBest = entry;
		}
	}

	/// <summary>
	/// Generates the local leaderboard.
	/// </summary>
	/// <returns>The local leaderboard.</returns>
	ILeaderboard GenerateLocalLeaderboard () {
		var saveGameLeaderboard = SaveGameManager.GetLeaderboard(m_missionId);
		// Missions with a leaderboard merge saved scores, dummy scores and unfinalised medals,
		// then keep the top 10. For example, 8 saved, 3 dummy and 2 medals give 13 entries, cut to
		// 10.
		if (m_missionPrefab.HasLeaderboard) {
			var combinedBoard = new CustomDataLeaderboard(m_units, m_sorting);
			saveGameLeaderboard.ForEach(e => combinedBoard.AddEntry(new CustomDataLeaderboardEntry(LeaderboardEntryCategory.SaveGame, e.IconName, e.PlayerId, e.PlayerName, e.Score, e.Difficulty, null)));
			foreach (var dummyEntry in m_missionPrefab.dummyScores)
				combinedBoard.AddEntry(new CustomDataLeaderboardEntry(LeaderboardEntryCategory.Dummy, dummyEntry.iconName, string.Empty, GUIUtils.GetTermTranslation(dummyEntry.displayName), dummyEntry.score, Difficulty.Easy, null));
			foreach (var medal in m_missionPrefab.medals) {
				if (!medal.IsFinalised)
					combinedBoard.AddEntry(new CustomDataLeaderboardEntry(LeaderboardEntryCategory.Medal, medal.IconName, string.Empty, GUIUtils.GetTermTranslation(medal.Description), medal.score, Difficulty.Easy, medal));
			}
			combinedBoard.Sort();
			combinedBoard.Trim(10);
			return combinedBoard;
		} else {
			// Without a mission leaderboard, the save-game board is returned as is.
			return saveGameLeaderboard;
		}
	}

	/// <summary>
	/// Performs the next leaderboard load state.
	/// </summary>
	void LoadNext () {
		// Advances exactly one step; states that are already loading fall through, so repeated
		// calls cannot start a second load.
		switch (m_loadState) {
		case LoadState.None:
			m_loadState = LoadState.LoadingFriends;
			m_friendsLeaderboard.Load();
			break;
		case LoadState.LoadedFriends:
			m_loadState = LoadState.LoadingPredictedRank;
			LoadPredictedRank();
			break;
		case LoadState.LoadedPredictedRank:
			m_loadState = LoadState.LoadingGlobal;
			m_globalLeaderboard.Load();
			break;
		}
	}

	void OnFriendsLeaderboardLoaded (OnlineLeaderboard leaderboard, OnlineClient.Result result) {
		if (result == OnlineClient.Result.OK) {
			m_friendsLeaderboard = leaderboard;
			m_loadState = LoadState.LoadedFriends;

			// Find the personal best entry.
			string playerId = OnlineManager.Instance.LastPlayerId;
			// The personal best is the player's friends entry when it beats the local best.
			var entry = leaderboard.FindEntry(e => e.PlayerId == playerId);
			if (entry != null) {
				if (m_personalBest == null || LeaderboardUtils.IsScoreBetter(m_sorting, entry.Score, m_personalBest.Score))
					m_personalBest = entry;
			}
			if (FriendsLeaderboardLoaded != null)
				FriendsLeaderboardLoaded(leaderboard, m_personalBest, result);
			LoadNext();
		} else {
			HandleError(result);
			// After a friends failure the state returns to None so the next request starts over.
			m_loadState = LoadState.None;
		}
	}

	void LoadPredictedRank () {
		// Without a personal best there is no score to rank, so that step is skipped and the chain
		// goes straight on to global.
		if (m_personalBest != null) {
			m_loadState = LoadState.LoadingPredictedRank;
			OnlineManager.Instance.AddTask(new OnlineTask_RankPrediction(MissionId, m_personalBest.Score, m_clearPredictedRankCache), OnRankPredictionTaskFinished);
		} else {
			m_loadState = LoadState.LoadedPredictedRank;
			LoadNext();
		}
	}

	void OnRankPredictionTaskFinished (OnlineTask task) {
		var rankPredictionTask = (OnlineTask_RankPrediction)task;
		if (task.LastResult == OnlineClient.Result.OK) {
			m_loadState = LoadState.LoadedPredictedRank;
			// The rank is rounded up to a whole number, so 12.2 becomes 13.
			m_predictedRank = Mathf.CeilToInt(rankPredictionTask.Rank);
			LoadNext();
		} else {
			HandleError(task.LastResult);
			// A failed prediction goes back to LoadedFriends, so the next global request retries
			// the prediction.
			m_loadState = LoadState.LoadedFriends;
		}
	}

	void OnGlobalLeaderboardLoaded (OnlineLeaderboard leaderboard, OnlineClient.Result result) {
		if (result == OnlineClient.Result.OK) {
			m_globalLeaderboard = leaderboard;
			// A finished global load returns to None, so later requests run the whole chain again.
			m_loadState = LoadState.None;
			if (GlobalLeaderboardLoaded != null)
				GlobalLeaderboardLoaded(m_globalLeaderboard, m_personalBest, m_predictedRank, result);
		} else {
			HandleError(result);
			m_loadState = LoadState.LoadedFriends;
		}
	}

	void HandleError (OnlineClient.Result result) {
		// Friends listeners only hear about errors raised while friends were still loading. Global
		// listeners hear every error.
		if (m_loadState <= LoadState.LoadingFriends) {
			if (FriendsLeaderboardLoaded != null)
				FriendsLeaderboardLoaded(m_friendsLeaderboard, m_personalBest, result);
		}
		if (GlobalLeaderboardLoaded != null)
			GlobalLeaderboardLoaded(m_globalLeaderboard, m_personalBest, m_predictedRank, result);
	}
}
