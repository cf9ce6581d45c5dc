/// <summary>
/// Interface for a game mission/level; handles generic startup/finish and provides hooks for callbacks.
/// </summary>
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base class for any mission. All mission logic should be in sub classes, so they can be triggered from the
/// common game UI elements.
/// </summary>
public abstract class Mission : Item
{
	public const int MaxFriendsInSummaryBoard = 20;
	public const string DefaultIconName = "gui_item_avatar_yeti";
	public const string PersonalBestText = "PERSONAL_BEST";
	
	// ----------------------------------------------------------------------------
	// STATES
	// ----------------------------------------------------------------------------

	private enum MissionState
	{
		None,
		Running,
		Stopped,
	}
	
	protected enum StopMissionResult
	{
		Abort,
		Restart,
		Finish,
		Destroy,
	}
	
    #region Config
	
	[Serializable]
	public class DummyScore
	{
		public string displayName;
		public int score;
		public string iconName;
	}

    /// <summary>
    /// The singleton instance for easy global access from subsystems.
    /// </summary>
    public static Mission Instance;

    [Header("Mission")]
	public string locationName = "location_penguin_peaks"; //location asset to load
	public string mapCameraNode = "penguin_peaks"; // The world map scene's main camera will pan to focus on this node when viewing/starting the mission.
    public string imageName = string.Empty; //image to display on replay screen (optional)
	public string transitionName = "gui_transition_avalanche";
	public int tokensToPlay = 0; //number of tokens needed to play the mission 
	public int maxScoreForTokenFreeRestart = 0; //scores that don't beat this value allow a restart without tokens
	public bool canRate = false;
	
	public int badScoreThreshold = 0; // Used to determine whether the player's score is good or bad.
	
    public Sound startSound; //sound to play at start of mission
    public Sound gameMusic; //music to play
	public Sound[] finishStings; //music stings to play when the game is done
	public DummyScore[] dummyScores; //list of dummy score data

	public List<Modifier> modifiers = new List<Modifier>(); //list of modifier for this mission (used to turn on/off features for a single map)
    public List<MissionMedal> medals = new List<MissionMedal>();
    public List<MissionStartingMount> startingMounts = new List<MissionStartingMount>();
    public List<MusicTrack> musicTracks = new List<MusicTrack>();
	public List<Item_Booster> startingBoosters = new List<Item_Booster>();
	public List<Item_Booster> secondChanceBoosters = new List<Item_Booster>();
	public List<CollectableChain> collectableChains = new List<CollectableChain>();
	public List<CollectableChain> collectableChainsTrickShots = new List<CollectableChain>();
	public List<CollectableChain> collectableChainsPowerups = new List<CollectableChain>();

	public Vector2 initialCameraOffset;
	
    /// <summary>
    /// The mission instance has finished spawning the player.
    /// </summary>
    public static Action<Player> PlayerSpawned;
    
    /// <summary>
    /// The player has died.
    /// </summary>
    public static Action PlayerKilled;

    /// <summary>
    /// The player has stopped the mission.
    /// </summary>
    public static Action Stopped;

    /// <summary>
    /// The player has finished the mission.
    /// </summary>
    public static Action<Mission> Finished;
    
    /// <summary>
    /// The player has started the mission.
    /// </summary>
    public static Action<Mission> MissionStarted;
    
	/// <summary>
	/// The pending coin count has been committed.
	/// </summary>
	public static Action<int> CoinsCommitted;
	
    /// <summary>
    /// Called when the mission's selected music track has finished loading.
    /// </summary>
    public static Action MusicTrackLoaded;
    
    #endregion
    
    #region Getters
    
    private SimpleStateMachine<MissionState> m_stateMachine = new SimpleStateMachine<MissionState>();
    private string m_missionId = null;
    private bool m_startAutomatically = false;
    private Vector3 m_startPos;
    private LeaderboardGroup m_leaderboardGroup = null;
    private int m_personalBestScore = 0;
    private Item_Booster m_startingBooster = null;
    private List<Bundle> m_boosterBundles = new List<Bundle>();
    private Bundle[] m_musicTrackBundles = null;
    private bool m_isLoadingMusicTrack = false;
	private PlayerReference m_defaultPlayerReference = null;
	private StartingMount m_currentStartingMount = null;
	private int m_currentStartingMountIndex = 0;
	private GameObject m_currentStartingMountNPC = null;
	private List<int> m_screenshotIds = new List<int>();
	private float m_currentTime = 0.0f;
	private int m_currentDistance = 0;
	private int m_pendingCoinCount = 0;
	private int m_recentCoinsGained = 0;
	private int m_pendingTokenCount = 0;
	private int m_recentTokensGained = 0;
	private bool m_hasUsedSecondChance = false;
	
	public abstract bool IsMultiplayer { get; }
	public abstract bool EnablePowerups { get; }
	public abstract bool ShowDistanceSigns { get; }
	public abstract bool ShowBestDistanceSign { get; }

	protected abstract void OnStartMission();
	protected abstract void OnUpdateMission();
	protected abstract void OnPauseMission();
	protected abstract void OnResumeMission();
	protected abstract void OnGameLoaded();
	protected abstract void OnPlayerSpawned();
	protected abstract void OnPlayerKilled();
	
	public string SelectedStartingMountKey { get { return "starting_mount_" + name; } }
	public string SelectedMusicTrackKey { get { return "music_track_" + name; } }
	
	public static int OverallRunCount
	{
		get { return SaveGameManager.GetProperty("mission_run_count"); }
		private set { SaveGameManager.SetProperty("mission_run_count", value); }
	}

	public string MissionId { get { return gameObject.name; } }
	public virtual bool HasLeaderboard { get { return true; } }

	public bool MirrorMode
	{
		set
		{
			// The mirror flag is stored per mission name. The camera flips at once only for the
			// active mission.
			PlayerPrefs.SetInt(name + "_mirror", value ? 1 : 0);
			if (name == Mission.Instance.name)
			{
				MainCamera.Instance.SnapFlipHorizontal(value);
			}
		}
		get { return PlayerPrefs.GetInt(name + "_mirror") == 1; }
	}

	public bool StartAutomatically { get { return m_startAutomatically; } }
	public bool IsTemporary { get; set; }
	
    /// <summary>
    /// Returns a suitable spawn position for the player.
    /// </summary>
    public Vector3 StartPos { get { return m_startPos; } }

    /// <summary>
    /// True if the level is playing and isn't yet stopped.
    /// </summary>
    public bool IsRunning { get { return (m_stateMachine.State == MissionState.Running); } }
    
    /// <summary>
    /// True if the level is playing or in a finished state.
    /// </summary>
    public bool IsRunningOrStopped { get { return (m_stateMachine.State != MissionState.None); } }

    /// <summary>
    /// True if the level is finished.
    /// </summary>
    public bool IsStopped { get { return (m_stateMachine.State == MissionState.Stopped); } }

    /// <summary>
    /// True if the game pause screen is open.
    /// </summary>
    public bool IsPaused { get { return GUIScreen.Get<GUIScreen_GamePause>().IsOpen; } }

	/// <summary>
	/// The list of IDs to the photos taken.
	/// </summary>
	public List<int> ScreenshotIds { get { return m_screenshotIds; } }
	
	/// <summary>
	/// Returns the currently spawned starting mount NPC.
	/// </summary>
	public GameObject CurrentStartingMountNPC { get { return m_currentStartingMountNPC; } }
	
	/// <summary>
	/// Returns the number of unlocked starting mounts for this mission.
	/// </summary>
	public int UnlockedStartingMountCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < startingMounts.Count; ++i)
			{
				if (startingMounts[i].IsFinalised)
				{
					count++;
				}
			}
			return count;
		}
	}
	
	public virtual int TokensToRestart
	{
		get
		{
			// A restart costs tokensToPlay when the threshold is 0, meaning no free restarts. It
			// also costs tokensToPlay when the score beats maxScoreForTokenFreeRestart. Otherwise
			// the restart is free.
			if (maxScoreForTokenFreeRestart == 0
				|| LeaderboardUtils.IsScoreBetter(Sorting, Score, maxScoreForTokenFreeRestart))
			{
				return tokensToPlay;
			}
			return 0;
		}
	}

	public virtual int Score { get { return 0; } }
	public virtual LeaderboardUnits Units { get { return LeaderboardUnits.Point; } }
	public virtual LeaderboardSorting Sorting { get { return LeaderboardSorting.Descending; } }
	public int CurrentDistance { get { return m_currentDistance; } }

	public virtual bool AllowRestart { get { return true; } }
	public virtual bool AllowPhotos { get { return true; } }
	public virtual bool AllowSecondChanceItem { get { return false; } }
	public bool HasUsedSecondChance { get { return m_hasUsedSecondChance; } }

	public virtual bool AllowItemChallenges { get { return false; } }
	
    #endregion
    
    #region Objectives interface

    public override int MaxStars
    {
        get
        {
            int stars = 0;
            // MaxStars uses RewardStars while CurrentStars uses the rewardStars field.
            foreach (MissionMedal medals in this.medals)
            {
                stars += medals.RewardStars;
            }
            return base.MaxStars + stars;
        }
    }
    
    public override int CurrentStars
    {
        get
        {
            int stars = 0;
            foreach (MissionMedal medals in this.medals)
            {
                if (medals.IsFinalised)
                {
                    stars += medals.rewardStars;
                }
            }
            return base.CurrentStars + stars;
        }
    }

    public override int PendingStars
    {
        get
        {
            int stars = 0;
            foreach (MissionMedal medals in this.medals)
            {
                // Counts one per completed but unfinalised medal, not its rewardStars.
                if (medals.IsComplete && !medals.IsFinalised)
                {
                    stars++;
                }
            }
            return base.PendingStars + stars;
        }
    }

    public override void GetAllUnfinalisedObjectives(List<IObjective> objectives)
    {
        base.GetAllUnfinalisedObjectives(objectives);
        foreach (MissionMedal medal in medals)
        {
            if (medal.IsComplete && !medal.IsFinalised)
            {
                objectives.Add(medal);
            }
        }

		foreach (MissionStartingMount startingMount in startingMounts)
		{
			// Null entries in the mount list are skipped here.
			if (startingMount == null) continue;
			if (startingMount.IsComplete && !startingMount.IsFinalised)
			{
				objectives.Add(startingMount);
			}
		}
    }

    #endregion

    #region Shared flow
    
    /// <summary>
    /// Begin the level.
    /// </summary>
    public void Begin()
    {
        StartMission();
    }

    /// <summary>
    /// Finish the level as a fail.
    /// </summary>
    public void Abort()
    {
        StopMission(StopMissionResult.Abort);
    }

    /// <summary>
    /// Finish the level, then restart the level.
    /// </summary>
    public void Restart()
    {
        StopMission(StopMissionResult.Restart);
    }

    /// <summary>
    /// Finish the level as a success.
    /// </summary>
    public void Finish()
    {
        StopMission(StopMissionResult.Finish);
    }

    /// <summary>
    /// Destroy the mission instance.
    /// </summary>
    public void Destroy()
    {
        StopMission(StopMissionResult.Destroy);
        DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Pause the level.
    /// </summary>
    public void Pause()
    {
        OnPauseMission();
    }

    /// <summary>
    /// Resume the level.
    /// </summary>
    public void Resume()
    {
        OnResumeMission();
    }

	public void SelectStartingBooster(Item_Booster boosterItem)
	{
		m_startingBooster = boosterItem;
		AnalyticsManager.SendEvent("booster_use",
									"name", boosterItem.name,
									"mode", "initial");
	}

    /// <summary>
    /// Called to ensure that the mission cleans up once the player is ready to restart.
    /// </summary>
    protected virtual void OnStopMission(StopMissionResult result)
    {
		AnalyticsManager.SendEvent("mission_stopped",
									"id", MissionId,
									"result", result,
									"difficulty", Singleton<RankManager>.Instance.CurrentDifficulty.ToString(),
									"mirror", MirrorMode.ToString());
		AnalyticsManager.SendEvent("mission_stopped_extra",
									"coins", AnalyticsManager.GetBucketValue(m_recentCoinsGained, 50).ToString(),
									"duration", AnalyticsManager.GetBucketValue(m_currentTime, 30).ToString());
        if (result == StopMissionResult.Finish)
        {
            if (Finished != null)
            {
                Finished(this);
            }
            ShowGameOver(Score);
        }
        else if (!GUIScreen_Rank.CanSkipScreen())
		{
			GUIScreen_Rank.Show();
		}
		else
        {
            switch (result)
            {
                case StopMissionResult.Abort:
                    GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
                    break;
                case StopMissionResult.Restart:
                    m_startAutomatically = true;
                    GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
                    break;
                case StopMissionResult.Destroy:
                    break;
            }
        }
    }

    /// <summary>
    /// Kicks off a default character transition.
    /// Can be overridden by subclasses to implement custom transition behaviour.
    /// </summary>
    protected virtual void InvokeSpawnPlayer()
    {
        StartCoroutine("SpawnPlayer");
    }

    protected virtual void OnReadyToRestart()
    {
        switch (m_stateMachine.State)
        {
            case MissionState.Stopped:
                PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
                // A temporary mission that is not restarting automatically reloads the mission
                // manager. In every other case only the location is reloaded.
                if (!m_startAutomatically && IsTemporary)
				{
                    Singleton<MissionManager>.Instance.Load();
				}
                else
                {
                    Location.Instance.Reload();
                }
                GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
				m_stateMachine.SetState(MissionState.None);
                break;
        }
    }
    
    protected virtual void OnGameScreenOpening(GUIScreen screen)
    {
    }

    protected virtual void OnGameScreenClosing(GUIScreen screen)
    {
    }

	protected virtual void OnPauseScreenOpening(GUIScreen screen) {}
	protected virtual void OnPauseScreenClosing(GUIScreen screen) {}

	protected virtual void OnTrickShotScreenOpening(GUIScreen screen) {}
	protected virtual void OnTrickShotScreenClosing(GUIScreen screen) {}

	protected virtual void OnPhotoTaken(int screenshotId, bool isPickup)
	{
		m_screenshotIds.Add(screenshotId);
	}

	protected virtual void OnGameDeadScreenOpening(GUIScreen screen)
    {
    }

    protected virtual void OnChallengeComplete(Challenge challenge)
    {
    }

    protected virtual void OnChallengeIncrement(Challenge challenge)
    {
    }

	protected virtual void OnIncrementCoinCount(int count) {}

	public virtual List<Challenge> GenerateChallengeList()
	{
		return new List<Challenge>();
	}

	public override void LoadAssets()
    {
        // The booster bundles are merged without duplicates, so each bundle gets a single
        // reference from this mission.
        BundleManager.Instance.BeginReferenceScope(name);
        base.LoadAssets();
        startingBoosters.ForEach(delegate(Item_Booster b) { m_boosterBundles.AddRangeUnique(b.bundles); });
        secondChanceBoosters.ForEach(delegate(Item_Booster b) { m_boosterBundles.AddRangeUnique(b.bundles); });
        BundleManager.Instance.AddReference(m_boosterBundles, this, false);
        LoadMusicTrackBundles();
        BundleManager.Instance.EndReferenceScope(name);
    }

    public override void UnloadAssets()
    {
        BundleManager.Instance.BeginReferenceScope(name);
        base.UnloadAssets();
        BundleManager.Instance.RemoveReference(m_boosterBundles, this, true);
        m_boosterBundles.Clear();
        UnloadMusicTrackBundles();
        BundleManager.Instance.EndReferenceScope(name);
    }

	private void UnloadMusicTrackBundles()
	{
		if (m_musicTrackBundles != null)
		{
            BundleManager.Instance.RemoveReference(m_musicTrackBundles, this, false);
            // Clearing the loading flag stops Update from polling a bundle array that has been
            // released.
            m_musicTrackBundles = null;
            m_isLoadingMusicTrack = false;
		}
	}

    /// <summary>
    /// Loads the bundles for the selected music track.
    /// </summary>
	private void LoadMusicTrackBundles()
	{
		// The previous track's references are released before the new one is added, so switching
		// tracks never holds both.
		UnloadMusicTrackBundles();

        MusicTrack selectedMusicTrack = GetSelectedMusicTrack();
        if (selectedMusicTrack)
        {
            m_musicTrackBundles = selectedMusicTrack.bundles;
            BundleManager.Instance.AddReference(m_musicTrackBundles, this, false);
            m_isLoadingMusicTrack = true;
        }
    }

    /// <summary>
    /// Instantiate a challenge prefab as a child of the mission. Should always use this instead of the 
    /// Instantiate function in order to register challenges correctly, e.g. for getting coin reward set.
    /// </summary>
    /// <param name="challengePrefab">The prefab to instantiate.</param>
    /// <param name="useSaveGameState">True to load the valuable from the save game. False ignores it and resets the challenge progress.</param>
    protected Challenge InstantiateChallenge(Challenge challengePrefab, bool useSaveGameState)
    {
        Challenge challengeInstance = challengePrefab.Instantiate<Challenge>(transform);
        challengeInstance.name = challengePrefab.name;
		// Challenges that fail their basic requirements are created disabled but still loaded.
		challengeInstance.enabled = challengePrefab.HasBasicRequirements;
		challengeInstance.OnChallengeComplete += OnChallengeComplete;
		challengeInstance.OnChallengeIncrement += OnChallengeIncrement;
		if (!useSaveGameState)
		{
			// The save state is deleted before Load, so the challenge starts from zero progress.
			challengeInstance.DeleteSaveGameState();
		}
        challengeInstance.Load();
        return challengeInstance;
    }

    protected void DestroyChallenge(Challenge challengeInstance)
    {
        if (challengeInstance)
        {
			challengeInstance.OnChallengeComplete -= OnChallengeComplete;
			challengeInstance.OnChallengeIncrement -= OnChallengeIncrement;
			Destroy(challengeInstance.gameObject);
        }
    }

    public MissionMedal GetBestAchievedMedal()
    {
        MissionMedal bestAchievedMedal = null;
        foreach (MissionMedal medal in medals)
        {
            if (medal.IsComplete)
            {
                // The best completed medal is chosen by score using the leaderboard sorting, not
                // by list order.
                if (bestAchievedMedal == null
                    || LeaderboardUtils.IsScoreBetter(Sorting, medal.score, bestAchievedMedal.score))
                {
                    bestAchievedMedal = medal;
                }
            }
        }
        return bestAchievedMedal;
    }

    public MissionMedal GetNextTargetMedal()
    {
        foreach (MissionMedal medal in medals)
        {
            if (!medal.IsComplete && !medal.IsFinalised)
            {
                return medal;
            }
        }
        return null;
    }

	public void AddCoins(int coinCount)
	{
		// Pending coins are multiplied by the current doubler factor when added, so a later change
		// to the factor does not affect coins already counted. OnIncrementCoinCount receives the
		// raw count.
		m_pendingCoinCount += coinCount * Item_CoinDoubler.CoinMultiplier;
		OnIncrementCoinCount(coinCount);
		GUIPiece.Get<GUIPiece_GameCoinCount>().SetCoinCount(SaveGameManager.Coins + m_pendingCoinCount);
	}

	public void AddTokens(int tokenCount)
	{
		m_pendingTokenCount += tokenCount * Item_CoinDoubler.CoinMultiplier;
		GUIPiece.Get<GUIPiece_GameCoinCount>().SetTokenCount(SaveGameManager.Tokens + m_pendingTokenCount);
	}

	private void OnSecondChanceUsed(Item_Booster secondChanceBooster)
	{
		m_hasUsedSecondChance = true;
		AnalyticsManager.SendEvent("booster_use",
									"name", secondChanceBooster.name,
									"mode", "second_chance");
		GUIPiece.Get<GUIPiece_GameBooster>().ShowIfNeeded();
	}

	private void OnPlayerMounted(Player oldPlayer, Player newPlayer, Actor sourceActor, bool wasDamageDone)
	{
		GUIPiece.Get<GUIPiece_GameBooster>().ShowIfNeeded();
	}

	private void OnDeadScreenFinished()
	{
		if (PlayerKilled != null)
		{
			PlayerKilled();
		}
		OnPlayerKilled();
	}

    protected void ShowGameOver(int score)
    {
		string extraData = SaveGameManager.GenerateScoreExtraData(score,
																	m_currentDistance,
																	m_currentTime,
																	m_recentCoinsGained,
																	m_screenshotIds.Count,
																	m_hasUsedSecondChance,
																	m_currentStartingMountIndex,
																	Singleton<StuntManager>.Instance.MaxCombo,
																	Singleton<RankManager>.Instance.CurrentDifficulty);
		SaveGameLeaderboardEntry localEntry = SaveGameManager.GenerateLeaderboardEntry(SaveGameManager.LocalPlayerAvatar.iconName,
																						SaveGameManager.LocalPlayerName,
																						score,
																						Singleton<RankManager>.Instance.CurrentDifficulty,
																						extraData);
        // The cached best is raised before the game-over screen opens, so it reflects this run.
        if (LeaderboardUtils.IsScoreBetter(Sorting, score, m_personalBestScore))
        {
			m_personalBestScore = score;
        }

        GUIScreen_GameOver gameOverScreen = GUIScreen.Get<GUIScreen_GameOver>();
        GUIScreenManager.SetScreens(gameOverScreen);
		gameOverScreen.Setup(score,
							m_currentDistance,
							m_recentCoinsGained,
                            MissionId,
                            localEntry,
                            badScoreThreshold);
    }

	protected void ShowGameOverFail(string reason)
    {
		GUIScreen_GameOver gameOverScreen = GUIScreen.Get<GUIScreen_GameOver>();
		GUIScreenManager.SetScreens(gameOverScreen);
		gameOverScreen.SetupFail(reason);
	}

    private List<TargetScore> GenerateTargetScores(ILeaderboard friendsLeaderboard, ILeaderboardEntry personalBest)
    {
        List<TargetScore> targetScores = new List<TargetScore>();
        // Target scores are built only for Descending leaderboards; any other sorting gives an
        // empty list.
        if (Sorting != LeaderboardSorting.Descending)
        {
            return targetScores;
        }
        
		// The online personal best replaces the cached one only if it is better, so a stale server
		// value never lowers it.
		if (personalBest != null && LeaderboardUtils.IsScoreBetter(Sorting, personalBest.Score, m_personalBestScore))
        {
			m_personalBestScore = personalBest.Score;
        }

		if (friendsLeaderboard != null)
		{
			// At most MaxFriendsInSummaryBoard (20) entries are examined. The local player's own
			// entry is skipped, as is any score not better than the personal best.
			for (int i = 0; (i < friendsLeaderboard.EntryCount) && (i < MaxFriendsInSummaryBoard); i++)
			{
				OnlineLeaderboardEntry entry = (OnlineLeaderboardEntry) friendsLeaderboard.GetEntry(i);
				if (entry.PlayerId != OnlineManager.Instance.LastPlayerId && LeaderboardUtils.IsScoreBetter(Sorting, entry.Score, m_personalBestScore))
				{
					targetScores.Add(new TargetScore()
					{
						Source = TargetScoreSource.Friend,
						Score = entry.Score,
						DisplayName = entry.PlayerName,
						PlayerId = entry.PlayerId,
						IconName = entry.IconName,
						RewardStars = 0
					});
				}
			}
        }
		
		// A personal best of 0 is taken as no previous run, so no personal-best target is added.
		if (m_personalBestScore != 0)
		{
			targetScores.Add(new TargetScore()
			{
				Source = TargetScoreSource.Friend,
				Score = m_personalBestScore,
				DisplayName = GUIUtils.GetTermTranslation(PersonalBestText),
				PlayerId = string.Empty,
				IconName = (personalBest != null) ? personalBest.IconName : DefaultIconName,
				RewardStars = 0
			});
		}

        foreach (MissionMedal medal in medals)
        {
            // Only incomplete medals whose score beats the personal best become targets. A medal
            // already passed is left out even if it has not been finalised.
            if (!medal.IsComplete
                && LeaderboardUtils.IsScoreBetter(Sorting, medal.score, m_personalBestScore))
            {
                targetScores.Add(new TargetScore()
                {
                    Source = TargetScoreSource.Medal,
                    Score = medal.score,
                    DisplayName = GUIUtils.GetTermTranslation(medal.Description),
                    PlayerId = string.Empty,
                    IconName = medal.iconName,
                    RewardStars = medal.rewardStars,
					Reward = medal.reward
                });
            }
        }

        // Descending sorting orders entries by ascending score, so the nearest target comes first.
        // Example: a best of 100 with friends on 150 and 300 gives 150, 300. Only Descending
        // reaches this line, because other sortings return empty above.
        targetScores.Sort((TargetScore s1, TargetScore s2) =>
            (Sorting == LeaderboardSorting.Descending) ? s1.Score.CompareTo(s2.Score) : s2.Score.CompareTo(s1.Score));
        
        return targetScores;
    }

	#endregion

	#region Mission shared callbacks

	protected void PrepareToRestartMission()
	{
		m_stateMachine.SetState(MissionState.None);
	}

	private void StartMission()
    {
        if (!Location.Instance)
        {
            m_startAutomatically = true;
            return;
        }
		if (!GUIScreen.Get<GUIScreen_TitleLoad>().IsOpen
			&& !GUIScreen.Get<GUIScreen_Title>().IsOpen
			&& !GUIScreen.Get<GUIScreen_Hub>().IsOpen
			&& !GUIScreen.Get<GUIScreen_GameOver>().IsOpen)
		{
			m_startAutomatically = true;
			GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
			return;
		}
		// From here the start is explicit, so any earlier auto-start request is cleared.
		m_startAutomatically = false;
		switch (m_stateMachine.State)
		{
			// Starting while stopped goes through the restart screen, and the mission starts again
			// after that.
			case MissionState.Stopped:
				m_startAutomatically = true;
				GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
				break;

			case MissionState.None:
				// These handlers are added on every start from None. StopMission removes them on
				// every call, so a start must always be paired with a stop or coins will be
				// counted twice.
				Collectable_Coin.Collected += OnCoinCollected;
				Collectable_Token.Collected += OnTokenCollected;
				Player.Mounted += OnPlayerMounted;
				
				m_screenshotIds.Clear();
				SoundManager.Instance.PlaySound(startSound, SoundGroup.UI);
				ItemManager.Instance.MarkEquippedItemsUsed();
				// The handler from any previous leaderboard group is removed before a new group is
				// linked, so loaded results from an old run never reach this one.
				UnlinkLeaderboardGroup();
                m_leaderboardGroup = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(MissionId);
                if (m_leaderboardGroup != null)
                {
					m_personalBestScore = m_leaderboardGroup.PersonalBestScore;
                    m_leaderboardGroup.FriendsLeaderboardLoaded += OnFriendsLeaderboardLoaded;
                    m_leaderboardGroup.LoadLeaderboard(LeaderboardScope.Friends);
                }
                // The run counters are reset here. Pending coins and tokens are not reset, because
                // they are zero after the previous commit.
                m_currentDistance = 0;
                m_currentTime = 0.0f;
				m_recentCoinsGained = 0;
				m_recentTokensGained = 0;
                
                GUIScreenManager.SetScreen<GUIScreen_GameLoad>();

                CommentManager.Instance.SyncComments();
                CommentManager.Instance.LoadComments(comments);

				if (ShowBestDistanceSign && Location.Instance.spawnSettings.bestDistanceSign)
				{
					int bestDistance = SaveGameManager.GetBestDistance(MissionId);
					if (bestDistance > 0)
					{
						SpawnManager.GetInstance(SpawnLayer.Game).QueueSpawn(Location.Instance.spawnSettings.bestDistanceSign, SpawnManager.SpawnFlags.None, bestDistance, null);
					}
				}

				m_startingBooster = null;
				m_hasUsedSecondChance = false;

				MainCamera.Instance.SnapFlipHorizontal(MirrorMode);
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
                HasBeenUsed = true;
				// The state is set to Running before OnStartMission, so subclasses already see
				// IsRunning as true.
				m_stateMachine.SetState(MissionState.Running);
                OnStartMission();
                if (MissionStarted != null)
                {
                    MissionStarted(this);
                }
                break;
		}
    }

    private void StopMission(StopMissionResult result)
    {
		// The run count and handler removal happen on every stop call, including repeated calls
		// while already Stopped.
		OverallRunCount++;
		Collectable_Coin.Collected -= OnCoinCollected;
		Collectable_Token.Collected -= OnTokenCollected;
		Player.Mounted -= OnPlayerMounted;
		switch (m_stateMachine.State)
		{
			case MissionState.Running:
				UnlinkLeaderboardGroup();
				// Destroy plays no sting. A sting is picked at random from finishStings; an empty
				// array plays nothing.
				if (result != StopMissionResult.Destroy && finishStings.Length > 0)
				{
					SoundManager.Instance.PlaySting(finishStings[UnityEngine.Random.Range(0, finishStings.Length)], false);
				}
				SoundManager.Instance.StopAllSFX();
				// Coins are committed before OnStopMission, so the game-over data sees this run's
				// coins in m_recentCoinsGained.
				CommitCoinsAndTokens();
                CommentManager.Instance.UnloadComments(comments);
				SaveGameManager.UpdateBestDistance(MissionId, m_currentDistance);
				CancelInvoke("SpawnPlayer");
				StopCoroutine("SpawnPlayer");
				if (m_currentStartingMountNPC)
				{
					Pool.Despawn(m_currentStartingMountNPC);
					m_currentStartingMountNPC = null;
				}
				GUIPiece.Get<GUIPiece_GameNotification>().ClearTargetScores();
                // State becomes Stopped before the Stopped event and OnStopMission, so handlers
                // see IsStopped as true.
                m_stateMachine.SetState(MissionState.Stopped);
                if (Stopped != null)
                {
                    Stopped();
                }
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
				OnStopMission(result);
				break;

			case MissionState.Stopped:
				// A second stop while already Stopped does nothing unless it is a Restart, which
				// goes to the restart screen.
				if (result == StopMissionResult.Restart)
				{
					m_startAutomatically = true;
					GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
				}
				break;
		}
	}

#endregion
    
#region Leaderboards

    private void OnFriendsLeaderboardLoaded(OnlineLeaderboard leaderboard, ILeaderboardEntry personalBest, OnlineClient.Result result)
    {
        List<TargetScore> targetScores = GenerateTargetScores(leaderboard, personalBest);
        GUIPiece.Get<GUIPiece_GameNotification>().SetTargetScores(targetScores);
    }

    private void UnlinkLeaderboardGroup()
    {
        if (m_leaderboardGroup != null)
        {
            m_leaderboardGroup.FriendsLeaderboardLoaded -= OnFriendsLeaderboardLoaded;
        }
    }
    
#endregion

#region Equipment

	public ItemSet GetCurrentEquipmentSet()
	{
		return ItemManager.Instance.GetItemSet("equipment");
	}

	public Item_Equipment GetCurrentEquipment()
	{
		ItemSet equipmentSet = GetCurrentEquipmentSet();
		if (equipmentSet != null)
		{
			return equipmentSet.EquippedItem as Item_Equipment;
		}
		return null;
	}

	public Player GetDefaultPlayerPrefab()
	{
		if (m_defaultPlayerReference && m_defaultPlayerReference.playerPrefab)
		{
			return m_defaultPlayerReference.playerPrefab;
		}
		return null;
	}

	public Attachment GetPlayerAttachment()
	{
		if (m_defaultPlayerReference && m_defaultPlayerReference.playerPrefab)
		{
			return m_defaultPlayerReference.playerAttachment;
		}
		return null;
	}

	private void LoadDefaultPlayerReference()
	{
		Item_Equipment equippedItem = GetCurrentEquipment();
		if (equippedItem != null)
		{
			if (!string.IsNullOrEmpty(equippedItem.playerReferenceName))
			{
				// The player reference reloads only when the equipped item names a different
				// reference; an unchanged name keeps the loaded asset.
				if (!m_defaultPlayerReference || (m_defaultPlayerReference.name != equippedItem.playerReferenceName))
				{
					UnloadDefaultPlayerReference();
					m_defaultPlayerReference = AssetManager.LoadAsset<PlayerReference>("Players/" + equippedItem.playerReferenceName, true);
				}
			}
		}
	}

	private void UnloadDefaultPlayerReference()
	{
		if (m_defaultPlayerReference)
		{
			AssetManager.UnloadAsset(m_defaultPlayerReference);
		}
	}

#endregion

#region Starting mounts

	public void SelectStartingMount(int index)
    {
		// The index is clamped into range. An empty list still clamps to -1 and fails on the
		// indexer.
		index = Mathf.Clamp(index, 0, startingMounts.Count - 1);
		PlayerPrefs.SetString(SelectedStartingMountKey, startingMounts[index].name);
        // Only the active mission instance loads the mount asset; other instances just store the
        // choice.
        if (Instance.name == name)
        {
            Instance.LoadCurrentStartingMount();
        }
    }

    public void SelectNextStartingMount()
    {
        int mountCt = startingMounts.Count;
        if (mountCt <= 1)
        {
            return;
        }
        int selectedIndex = GetSelectedStartingMountIndex();
        // The search starts after the current mount and wraps around, checking each mount once. It
        // selects the first finalised mount it finds; if none is finalised, the selection stays as
        // it is.
        int nextIndex = (selectedIndex + 1) % mountCt;
        for (int i = 0; i < startingMounts.Count; ++i)
        {
            if (startingMounts[nextIndex].IsFinalised)
            {
                SelectStartingMount(nextIndex);
                break;
            }
            else
            {
                nextIndex = (nextIndex + 1) % mountCt;
            }
        }
    }

    public void SelectStartingMount(MissionStartingMount startingMount)
    {
		PlayerPrefs.SetString(SelectedStartingMountKey, startingMount.name);
        if (Instance.name == name)
        {
            Instance.LoadCurrentStartingMount();
        }
    }

	public int GetSelectedStartingMountIndex()
	{
		string id = PlayerPrefs.GetString(SelectedStartingMountKey);
		// An unknown or unset name gives -1, which is raised to 0 so the first entry is the
		// default.
		return Mathf.Max(0, startingMounts.FindIndex(m => m.name == id));
	}

	public StartingMount GetCurrentStartingMount()
	{
		return m_currentStartingMount;
	}

	public MissionStartingMount GetCurrentStartingMountConfig()
	{
		if (m_currentStartingMount)
		{
			// While a mount is loaded, the index stored at load time is used instead of the saved
			// preference, which may have changed since.
			return startingMounts[m_currentStartingMountIndex];
		}
		return startingMounts[GetSelectedStartingMountIndex()];
	}
	
	private void LoadCurrentStartingMount()
	{
		UnloadCurrentStartingMount();
		int selectedMountIndex = GetSelectedStartingMountIndex();
		if (selectedMountIndex < startingMounts.Count)
		{
			string startingMountName = startingMounts[selectedMountIndex].startingMountName;
			m_currentStartingMount = AssetManager.LoadAsset<StartingMount>("StartingMounts/" + startingMountName, true);
			m_currentStartingMountIndex = selectedMountIndex;
		}
	}
	
	private void UnloadCurrentStartingMount()
	{
		if (m_currentStartingMount)
		{
			AssetManager.UnloadAsset(m_currentStartingMount);
			m_currentStartingMount = null;
		}
		if (m_currentStartingMountNPC)
		{
			Pool.Despawn(m_currentStartingMountNPC);
			m_currentStartingMountNPC = null;
		}
	}

#endregion

#region Music tracks

    public void SelectNextMusicTrack()
    {
        // Wraps around. Example: with 3 tracks, index 2 moves to 0. An empty list divides by zero.
        int nextIndex = (GetSelectedMusicTrackIndex() + 1) % musicTracks.Count;
        SelectMusicTrack(nextIndex);
    }

    public void SelectPreviousMusicTrack()
    {
        int nextIndex = GetSelectedMusicTrackIndex() - 1;
        if (nextIndex < 0) nextIndex = musicTracks.Count - 1;
        SelectMusicTrack(nextIndex);
    }

    public void SelectMusicTrack(int index)
    {
        if(index < musicTracks.Count)
        {
            PlayerPrefs.SetString(SelectedMusicTrackKey, musicTracks[index].name);
            if (Instance.name == name)
            {
                // The reference scope wraps the bundle change, the same way as in LoadAssets.
                BundleManager.Instance.BeginReferenceScope(name);
                Instance.LoadMusicTrackBundles();
                BundleManager.Instance.EndReferenceScope(name);
            }
        }
    }

	public int GetSelectedMusicTrackIndex()
	{
		string id = PlayerPrefs.GetString(SelectedMusicTrackKey);
		return Mathf.Max(0, musicTracks.FindIndex(m => m.name == id));
	}

    public MusicTrack GetSelectedMusicTrack()
    {
        int selectedIndex = GetSelectedMusicTrackIndex();
        if (selectedIndex < musicTracks.Count)
        {
            return musicTracks[selectedIndex];
        }
        return null;
    }

#endregion

#region Spawn coroutine

	private IEnumerator SpawnPlayer()
    {
		Player playerPrefab = null;
		if (m_currentStartingMount)
		{
			float playerSpawnDelay = m_currentStartingMount.playerSpawnDelay;
			GameObject npc = m_currentStartingMount.npc;
			if (!npc && m_currentStartingMount.useDefaultPlayerNPC && m_defaultPlayerReference)
			{
				npc = m_defaultPlayerReference.npcPrefab;
			}
			if (npc)
			{
				// The NPC shows first. Its delay is subtracted from the player delay, so
				// playerSpawnDelay counts from the start of the coroutine. Example: a player delay
				// of 2 and an NPC delay of 0.5 wait 0.5 and then 1.5.
				yield return new WaitForSeconds(m_currentStartingMount.npcSpawnDelay);
				m_currentStartingMountNPC = Pool.Spawn(npc, Instance.StartPos + m_currentStartingMount.npcOffset, Quaternion.identity);
				playerSpawnDelay -= m_currentStartingMount.npcSpawnDelay;
			}
			yield return new WaitForSeconds(playerSpawnDelay);
			if (m_currentStartingMountNPC)
			{
				Pool.Despawn(m_currentStartingMountNPC);
				m_currentStartingMountNPC = null;
			}
			playerPrefab = m_currentStartingMount.playerPrefab;
		}
		// If the mount provides no player prefab, the equipped item's default player is used.
		if (!playerPrefab)
		{
			playerPrefab = GetDefaultPlayerPrefab();
		}
		Player player = PlayerManager.SpawnPlayer(playerPrefab, PlayerManager.PlayerType.Human_Local, Instance.StartPos, Quaternion.identity);
		if (m_currentStartingMount)
		{
			foreach (Attachment attachment in m_currentStartingMount.playerAttachments)
			{
				player.TryAttach(attachment, false, false, null);
			}
		}
        if (m_startingBooster)
        {
			m_startingBooster.Use();
			// Using a booster can replace the player, so the current instance is read again before
			// it is passed to PlayerSpawned.
			player = Player.Instance;
        }

		GUIPiece.Get<GUIPiece_GameBooster>().ShowIfNeeded();
		OnPlayerSpawned();
        if (PlayerSpawned != null)
		{
			PlayerSpawned(player);
		}
	}

#endregion

#region Collectables

	private void OnCoinCollected(Collectable_Coin coin)
	{
		AddCoins(coin.coinCount);
		if (coin.coinCount > 1)
		{
			GUIPiece.Get<GUIPiece_GameCoinCount>().ShowAddedCoinCount(coin.transform.position, coin.coinCount * Item_CoinDoubler.CoinMultiplier);
		}
	}

	private void OnTokenCollected(Collectable_Token token)
	{
		AddTokens(token.count);
	}

	/// <summary>
	/// Pending amounts move to the save game only here, and this runs when a running mission stops.
	/// Zero or negative pending amounts are not committed, and CoinsCommitted does not fire for
	/// them. The HUD is reset to the saved totals in every case.
	/// </summary>
	public void CommitCoinsAndTokens()
	{
		if (m_pendingCoinCount > 0)
		{
			m_recentCoinsGained += m_pendingCoinCount;
			SaveGameManager.AddCoinsToCurrentDevice(m_pendingCoinCount);
			if (CoinsCommitted != null)
			{
				CoinsCommitted(m_pendingCoinCount);
			}
			// The pending count is cleared after CoinsCommitted fires, so handlers still see the
			// committed amount.
			m_pendingCoinCount = 0;
		}
		if (m_pendingTokenCount > 0)
		{
			m_recentTokensGained += m_pendingTokenCount;
			SaveGameManager.AddTokensToCurrentDevice(m_pendingTokenCount);
			m_pendingTokenCount = 0;
		}
		GUIPiece.Get<GUIPiece_GameCoinCount>().SetCoinCount(SaveGameManager.Coins);
		GUIPiece.Get<GUIPiece_GameCoinCount>().SetTokenCount(SaveGameManager.Tokens);
	}
		
#endregion
    
#region Setup and teardown

    private void OnItemEquipped(Item item)
    {
        if (item is Item_Equipment)
        {
			LoadDefaultPlayerReference();
        }
    }

    public override void OnInstantiated()
	{
		base.OnInstantiated();
		// Instance must be set first, because MirrorMode and the selection methods compare names
		// against Instance.
		Instance = this;
		MainCamera.Instance.SnapFlipHorizontal(MirrorMode);
		Singleton<CollectableManager>.Instance.Clear();
		Singleton<CollectableManager>.Instance.AddChainPrefabs(collectableChains);
		Singleton<CollectableManager>.Instance.AddChainPrefabs(collectableChainsTrickShots);
		if (EnablePowerups)
		{
			Singleton<CollectableManager>.Instance.AddChainPrefabs(collectableChainsPowerups);
		}
		GUIScreen.Get<GUIScreen_GameLoad>().GameLoaded += OnGameLoaded;
		GUIScreen.Get<GUIScreen_Game>().Opening += OnGameScreenOpening;
		GUIScreen.Get<GUIScreen_Game>().Closing += OnGameScreenClosing;
		GUIScreen.Get<GUIScreen_GamePause>().Opening += OnPauseScreenOpening;
		GUIScreen.Get<GUIScreen_GamePause>().Closing += OnPauseScreenClosing;
		GUIScreen.Get<GUIScreen_GamePhoto>().Opening += OnTrickShotScreenOpening;
		GUIScreen.Get<GUIScreen_GamePhoto>().Closing += OnTrickShotScreenClosing;
		GUIScreen.Get<GUIScreen_GameDead>().Opening += OnGameDeadScreenOpening;
		GUIScreen.Get<GUIScreen_GameDead>().SecondChanceUsed += OnSecondChanceUsed;
		GUIScreen.Get<GUIScreen_GameDead>().Finished += OnDeadScreenFinished;
		GUIScreen.Get<GUIScreen_GameRestart>().ReadyToRestart += OnReadyToRestart;
		TrickShotManager.PhotoTaken += OnPhotoTaken;
		ItemManager.ItemEquipped += OnItemEquipped;
        LoadAssets();
		foreach (var modifier in modifiers)
		{
			modifier.Instantiate(transform, true, false);
		}
		LoadDefaultPlayerReference();
		LoadCurrentStartingMount();
		// The location is loaded before m_startPos is read, because the spawn height comes from
		// its settings.
		Location.Load(locationName);
		m_startPos = Vector3.zero;
		m_startPos.y += Location.Instance.spawnSettings.playerSpawnHeightOffset;
		// The state is set to None last, so the mission becomes startable only once its assets and
		// location are in place.
		m_stateMachine.SetState(MissionState.None);
	}
	
	private void OnStateUpdated(MissionState state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
		case MissionState.Running:
			if (Player.Instance)
			{
				// Distance is whole units along x from the spawn point. AccumulatedOriginOffset is
				// subtracted as well, so a world origin shift does not reset the count. Example:
				// player x 130.7, start x 0, offset x -20 gives FloorToInt(150.7) = 150.
				m_currentDistance = Mathf.FloorToInt(Player.Instance.transform.position.x - m_startPos.x - Location.Instance.AccumulatedOriginOffset.x);
				m_currentTime += Time.deltaTime;

				// The avalanche check runs only while no dead screen is open and the screen
				// manager is not blocked. Without these conditions the player would be killed
				// again on every frame the overlap lasts.
				if (Player.Instance.CanDieByAvalanche()
					&& !GUIScreen.Get<GUIScreen_GameDead>().IsOpen
					&& !GUIScreenManager.IsBlocked
					&& Threat.Instance
					&& Threat.Instance.Contains(Player.Instance.transform.position))
				{
					Player deadPlayerPrefab = Location.Instance.GetDeadPlayerPrefab();
					// With no dead-player prefab the local player is simply removed. No dead
					// screen is pushed and OnDeadScreenFinished is not called on this path.
					if (!deadPlayerPrefab)
					{
						PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
					}
					else
					{
						Player.Instance.Dismount(false, false, false);
						PlayerManager.ReplacePlayer(Player.Instance, deadPlayerPrefab, Player.Instance.transform.position, 
													Player.Instance.transform.rotation, Player.Instance.Actor.Velocity,
													FlamePowerup.Level.None);
						if (AllowSecondChanceItem)
						{
							Singleton<StuntManager>.Instance.BreakCombo();
							// While a trick shot is visible and not exiting, the dead screen is
							// not pushed on this frame.
							if (TrickShotManager.Instance.CurrentState != TrickShotManager.State.Hidden
								&& TrickShotManager.Instance.CurrentState != TrickShotManager.State.Exiting)
							{
							}
							else
							{
								GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_GameDead>());
							}
						}
						else
						{
							// Without second chance there is no dead screen, so the kill callbacks
							// fire at once.
							OnDeadScreenFinished();
						}
					}
				}
			}
			OnUpdateMission();
			break;
		}
	}
	
    /// <summary>
    /// Initialise internal members.
    /// </summary>
    protected virtual void Awake()
    {
        // OnStateUpdated is hooked in Awake, so it is in place before the first UpdateState in
        // Update.
        m_stateMachine.StateUpdated += OnStateUpdated;
    }
    
    protected virtual void OnDestroy()
    {
        GUIScreen.Get<GUIScreen_GameLoad>().GameLoaded -= OnGameLoaded;
		GUIScreen.Get<GUIScreen_Game>().Opening -= OnGameScreenOpening;
		GUIScreen.Get<GUIScreen_Game>().Closing -= OnGameScreenClosing;
		GUIScreen.Get<GUIScreen_GamePause>().Opening -= OnPauseScreenOpening;
		GUIScreen.Get<GUIScreen_GamePause>().Closing -= OnPauseScreenClosing;
		GUIScreen.Get<GUIScreen_GamePhoto>().Opening -= OnTrickShotScreenOpening;
		GUIScreen.Get<GUIScreen_GamePhoto>().Closing -= OnTrickShotScreenClosing;
		GUIScreen.Get<GUIScreen_GameDead>().Opening -= OnGameDeadScreenOpening;
		GUIScreen.Get<GUIScreen_GameDead>().SecondChanceUsed -= OnSecondChanceUsed;
		GUIScreen.Get<GUIScreen_GameDead>().Finished -= OnDeadScreenFinished;
		GUIScreen.Get<GUIScreen_GameRestart>().ReadyToRestart -= OnReadyToRestart;
		TrickShotManager.PhotoTaken -= OnPhotoTaken;
		ItemManager.ItemEquipped -= OnItemEquipped;
		UnloadAssets();
		UnloadDefaultPlayerReference();
		UnloadCurrentStartingMount();
		UnlinkLeaderboardGroup();
    }

    void Update()
    {
        m_stateMachine.UpdateState();
        
        // MusicTrackLoaded fires once, on the first frame all the track's bundles report loaded.
        if (m_isLoadingMusicTrack && BundleManager.Instance.IsLoaded(m_musicTrackBundles))
        {
            m_isLoadingMusicTrack = false;
            if (MusicTrackLoaded != null)
            {
                MusicTrackLoaded();
            }
        }
    }
    
	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	private static void LocalLog(string format, params object[] args)
	{
	}

#endregion
	
    /// <summary>
    /// Comparer with the same ordering as the lambda in GenerateTargetScores; within this class
    /// nothing passes it to Sort.
    /// </summary>
    private int tt(TargetScore s1, TargetScore s2)
    {
        return (Sorting == LeaderboardSorting.Descending) ? s1.Score.CompareTo(s2.Score) : s2.Score.CompareTo(s1.Score);
    }
}
