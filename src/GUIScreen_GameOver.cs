using UnityEngine;

/// <summary>
/// End-of-run screen: it shows the score or the fail reason, the local leaderboard, comments,
/// photos, a reward advert and continue buttons. Setup or SetupFail must be called to fill it.
/// </summary>
public class GUIScreen_GameOver : GUIScreen
{
	//-------------------------------------------------------------------------
	// Serialized

	public string adZoneId = "game_over";

	[Header("Mission title window")]
	public GUITransition missionTitleTransition;
	public UISprite missionIconSprite;
	public UILabel missionNameLabel;

	[Header("High score window")]
	public GUITransition highScoreWindowTransition;
	public GUIButton submitButton;
	public GUITransition submitButtonTransition;
	public UILabel scoreLabel;
	public UILabel scoreUnitsLabel;
	public UISprite difficultySprite;
	public GUIPlayerName playerName;

	[Header("Fail window")]
	public GUITransition failWindowTransition;
	public UILabel failDescriptionLabel;

	[Header("Leaderboard")]
	public GUITransition leaderboardTransition;
	public PrefabReference leaderboardRef;

	[Header("Last score")]
	public GUITransition lastScoreTransition;
	public UILabel lastScoreLabel;
	public UILabel lastUnitLabel;

	[Header("Advert")]
	public GUITransition adTransition;
	public GUIButton adButton;

	[Header("Buttons")]
	public GUITransition buttonShowTransition;
	public GUITransition nextButtonTransition;
	public GUIButton nextButton;
	public GUITransition homeButtonTransition;
	public GUIButton homeButton;
	public GUITransition restartButtonTransition;
	public GUIButton restartButton;
	public GUITransition tokenRestartButtonTransition;
	public GUIButton tokenRestartButton;
	public Sound tokenRestartClickedSound;
	public GUIButtonTheme tokenRestartButtonEnabledTheme;
	public GUIButtonTheme tokenRestartButtonDisabledTheme;
	public GameObject tokenRestartNormalObject;
	public GameObject tokenRestartFreeObject;

	[Header("Photos")]
	public Photo[] photos;
	public GUIButton photosButton;
	public GUITransition photosButtonTransition;

	[Header("Comments")]
	public CommentMessageBag goodScoreComments;
	public CommentMessageBag badScoreComments;

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.SineInOut;
	public float cameraEaseDuration = 2.0f;
	public float threatCameraVerticalOffset = 5.0f;
	public float cullPlayerOffScreenThreshold = 10.0f;

	//-------------------------------------------------------------------------
	// Member data

	private GUILeaderboard m_leaderboard;

	private string m_leaderboardId;
	private SaveGameLeaderboardEntry m_leaderboardEntry;

	private Vector3 m_filteredThreatTargetPos = Vector3.zero;

	private bool m_isFail = false;
	private bool m_isBadScore = false;
	private bool m_isBestScore = false;
	private bool m_isHighScore = false;

	private bool m_isShowingPhotos = false;
	private bool m_isWatchingAd = false;

	private bool m_isMusicLowpassApplied = false;

	//-------------------------------------------------------------------------
	// GUIScreen implementation

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		Vector3 desiredTargetPos = currentTarget.pos;

		if ( Threat.Instance )
		{
			const float kFilterSpeed = 5f;
			var targetPos = GetThreatTargetPos();
			// Smoothing toward the threat position; at 60 fps the factor is 5 * 1/60, about 0.083,
			// so roughly 8% of the remaining gap is closed each frame.
			m_filteredThreatTargetPos = Vector3.Lerp(m_filteredThreatTargetPos, targetPos, kFilterSpeed * deltaTime);
			desiredTargetPos = m_filteredThreatTargetPos;
		}
		else if ( Player.Instance ) 
		{
			desiredTargetPos = Player.Instance.transform.position;
		}

		// The camera target stays on the z = 0 plane whatever the depth of the followed object.
		desiredTargetPos.z = 0.0f;

		// The target is rebuilt from initialTarget every frame, so the ease is always measured
		// from the state at the moment the screen opened.
		currentTarget.Copy(initialTarget);

		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
		currentTarget.pos = MathUtils.Ease(initialTarget.pos, desiredTargetPos, cameraEaseType, elapsedTime, cameraEaseDuration);

		return true;
	}

	public override bool UseCameraShake()
	{
		return false;
	}

	Vector3 GetThreatTargetPos()
	{
		Vector3 desiredTargetPos = Threat.Instance.GetCameraTarget();
		float groundHeight = 0;
		// The probe starts one unit above the target so ground directly under it is still found.
		// With no ground hit, the vertical offset is not applied.
		if ( Singleton<PhysicsManager>.Instance.GetGroundHeight(desiredTargetPos + Vector3.up, ref groundHeight) )
		{
			desiredTargetPos.y = Mathf.Max(groundHeight, desiredTargetPos.y);
			desiredTargetPos.y += threatCameraVerticalOffset;
		}

		return desiredTargetPos;
	}

	public override void OnOpening()
	{
		base.OnOpening();

		if ( Threat.Instance ) 
		{ 
			// Seeded with the current position so the first smoothed frame does not sweep in from
			// the origin.
			m_filteredThreatTargetPos = GetThreatTargetPos();

			if ( Threat.Instance.cameraShake ) 
			{
				// The threat's own camera shake is turned off for as long as this screen is shown.
				Threat.Instance.cameraShake.enabled = false;
			}
		}

		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();

		restartButton.Clicked += OnContinueButtonClicked;
		tokenRestartButton.Clicked += OnContinueButtonClicked;
		nextButton.Clicked += OnContinueButtonClicked;
		homeButton.Clicked += OnContinueButtonClicked;
		photosButton.Clicked += OnPhotosButtonClicked;
		adButton.Clicked += OnAdbuttonClicked;
		AdManager.AdLoaded += OnAdLoaded;

		if(Mission.Instance is Mission_Singleplayer)
		{
			Singleton<GiftManager>.Instance.CacheGiftAd(adZoneId);
			AdManager.CacheAd("interstitial_restart", AdType.ForcedInterstitial); // preload interstitial for restart
		}

		GUIUtils.SetTerm(missionNameLabel, Mission.Instance.displayName);
		missionIconSprite.spriteName = Mission.Instance.iconName;

		// Keep missionTitleTransition and buttons hidden on first open because OnPushGameEvent() will open us
		if( m_isShowingPhotos || m_isWatchingAd )
		{
			if( !GUIPiece.Get<GUIPiece_GameEvent>().IsShowing )
			{
				missionTitleTransition.Show();
			}

			if( m_isFail )
			{
				failWindowTransition.Show();
			}
			else
			{
				// Passing false stops the comments from being spoken a second time on return.
				ShowLeaderboard(false);
			}

			ShowNormalButtons();
		}

		// These flags are cleared after the reopen check so the next first open counts as fresh;
		// clearing the lowpass flag makes OnUpdate apply the lowpass again.
		m_isShowingPhotos = false;
		m_isWatchingAd = false;
		m_isMusicLowpassApplied = false;
	}

	public override void OnOpened()
	{
		base.OnOpened();

		// Remove the player from the game set, this stops them from being counted by any aliens.
		PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
	}

	public override void OnClosing()
	{
		base.OnClosing();

		SoundManager.Instance.SetMusicLowpass(gameObject.name, false, false);

		SaveGameManager.Save();  // For any outstanding save data commands.

		restartButton.Clicked -= OnContinueButtonClicked;
		tokenRestartButton.Clicked -= OnContinueButtonClicked;
		nextButton.Clicked -= OnContinueButtonClicked;
		homeButton.Clicked -= OnContinueButtonClicked;
		photosButton.Clicked -= OnPhotosButtonClicked;
		adButton.Clicked -= OnAdbuttonClicked;
		AdManager.AdLoaded -= OnAdLoaded;

		// Thumbnails are released each time the screen closes; ShowNormalButtons loads them again.
		ListUtils.ForEach(photos, delegate(Photo p) { p.Unload(); });
	}

	public override bool OnBack()
	{
		// Exit name editing mode instead of performing camera shake when back button pressed
		if( highScoreWindowTransition.IsShowing && playerName.IsEditing )
		{
			playerName.StopEditing();

			return true;
		}
		
		return false;
	}

	private void OnAdLoaded()
	{
		// Gift ad may be not ready at the time we decide to request it
		if( Singleton<GiftManager>.Instance.IsGiftAdAvailable(adZoneId) )
		{
			adTransition.Show();
		}
	}

	private void ShowNormalButtons()
	{
		if(GUIScreen_Rank.CanSkipScreen())
		{
			Mission mission = Mission.Instance;
			
			if(mission.AllowRestart)
			{
				if(mission.tokensToPlay > 0)
				{
					tokenRestartButtonTransition.Show();
					int tokensToRestart = Mission.Instance.TokensToRestart;
					// The "free" marker shows when restarting costs zero tokens; the button stays
					// visible but disabled if the player cannot afford the cost.
					tokenRestartFreeObject.SetActive(tokensToRestart == 0);
					tokenRestartButton.IsDisabled = (SaveGameManager.Tokens < tokensToRestart);
				}
				else 
				{
					restartButtonTransition.Show();
				}
			}

			// show photos
			if(mission.ScreenshotIds.Count > 0)
			{
				// Photos are filled newest first; extra Photo slots stay as they are if there are
				// fewer screenshots than slots.
				int index = mission.ScreenshotIds.Count - 1;
				
				foreach(Photo photo in photos)
				{
					if(index >= 0)
					{
						photo.Load(mission.ScreenshotIds[index--]);
					}
				}
				
				photosButtonTransition.Show();
			}
			
			homeButtonTransition.Show();
		}
		else
		{
			nextButtonTransition.Show();
		}

		// Only screens no wider than 1.35:1 show this group; for example, 4:3 is 1.33 and shows
		// it, while 16:9 is 1.78 and does not.
		if( (float)Screen.width/Screen.height <= 1.35f ) // Hide the buttons for squarish monitors
		{
			buttonShowTransition.Show();
		}
	}

	public void Setup(int score, int distance, int coinsGained, string leaderboardId, SaveGameLeaderboardEntry leaderboardEntry, int badScoreThreshold)
	{
		m_isFail = false;

		m_leaderboardId = leaderboardId;
		m_leaderboardEntry = leaderboardEntry;

		LeaderboardGroup leaderboardGroup = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(m_leaderboardId);

		string scoreText = leaderboardGroup.Units.FormatScore(score);
		string scoreUnitsText = Singleton<LeaderboardManager>.Instance.GetUnitsString(leaderboardGroup.Units, score);

		scoreLabel.text = scoreText;
		scoreUnitsLabel.text = scoreUnitsText;

		if ( !m_leaderboard )
		{
			m_leaderboard = leaderboardRef.GetInstance<GUILeaderboard>();
		}

		difficultySprite.gameObject.SetActive(Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Hard);

		// rank counts the local entries that the new score does not beat, so 0 means it beats the
		// top entry. An empty board also gives 0.
		int rank = 0;
		ILeaderboard localLeaderboard = leaderboardGroup.GetLocalLeaderboard();
		for ( int ii = 0; ii < localLeaderboard.EntryCount; ++ii )
		{
			var entry = localLeaderboard.GetEntry(ii);
			if ( LeaderboardUtils.IsScoreBetter(leaderboardGroup.Sorting, m_leaderboardEntry.Score, entry.Score) )
			{
				break;
			}

			rank++;
		}

		m_isBestScore = rank == 0;
		// A threshold of 0 turns the bad-score check off. The score must be worse than the
		// threshold and sit at rank 10 or lower.
		m_isBadScore = badScoreThreshold != 0 && 
		               LeaderboardUtils.IsScoreBetter(leaderboardGroup.Sorting, badScoreThreshold, leaderboardEntry.Score) && 
					   rank >= 10; // lets at least be in top 25% before we check if score is "bad"

		if( !GUIPiece.Get<GUIPiece_GameEvent>().IsShowing )
		{
			missionTitleTransition.Show();
		}

		// A high score opens the name entry window first; the leaderboard is shown only after the
		// entry is submitted.
		if ( LeaderboardUtils.IsHighScore(localLeaderboard, leaderboardEntry.Score, 10) ) // Check if high score
		{
			m_isHighScore = true;

			highScoreWindowTransition.Show();
			submitButtonTransition.Show();
		}
		else
		{
			m_isHighScore = false;

			ShowLeaderboard();
		}
	}

	public void SetupFail(string reason)
	{
		m_isFail = true;

		GUIUtils.SetTerm(failDescriptionLabel, reason);
		failWindowTransition.Show();

		badScoreComments.Speak();

		ShowNormalButtons();
	}

	private void OnPlayerAvatarChanged(Item avatar)
	{
		if( m_leaderboardEntry != null )
		{
			m_leaderboardEntry.IconName = avatar.iconName;
		}
	}

	private void OnPlayerNameChanged(string newPlayerName)
	{
		if ( m_leaderboardEntry != null )
		{
			m_leaderboardEntry.PlayerName = newPlayerName;
		}
	}

	private void OnSubmitButtonClicked(GUIButton button)
	{
		// Submitting only happens while the window is showing, which blocks a second submit of the
		// same entry.
		if( highScoreWindowTransition.IsShowing ) // safeguard for potential race condition
		{
			playerName.StopEditing();

			SaveGameManager.AddLeaderboardEntry(m_leaderboardId, m_leaderboardEntry);
			SaveGameManager.Save();

			highScoreWindowTransition.Hide();
			submitButtonTransition.Hide();
			ShowLeaderboard();
		}
	}
	
	private void ShowLeaderboard(bool showComments = true)
	{
		LeaderboardGroup leaderboardGroup = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(m_leaderboardId);
		// Cached data is cleared so the board includes any entry that was just saved.
		leaderboardGroup.ClearCachedData();

		leaderboardTransition.Show();
		m_leaderboard.Setup(leaderboardGroup, LeaderboardScope.Local, m_leaderboardEntry);

		ShowNormalButtons();

		if ( Singleton<GiftManager>.Instance.IsGiftAdAvailable(adZoneId) )
		{
			adTransition.Show();
		}

		if ( showComments && m_isBestScore )
		{
			goodScoreComments.Speak();
		}
		else if ( showComments && m_isBadScore )
		{
			badScoreComments.Speak();
		}
	}

	private void OnContinueButtonClicked(GUIButton button)
	{
		if ( button == nextButton )
		{
			// Take the rank screen under us, then Next ranks will work.
			GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_Rank>());
		}
		else if ( button == homeButton )
		{
			GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_GameRestart>());
		}
		else if ( button == restartButton )
		{
			Mission.Instance.Begin();
		}
		else if ( button == tokenRestartButton )
		{
			Mission mission = Mission.Instance;

			if(SaveGameManager.Tokens >= mission.TokensToRestart)
			{
				SoundManager.Instance.PlaySound(tokenRestartClickedSound, SoundGroup.UI);
				// Tokens are removed and saved before the mission begins again, so the spend is
				// stored even if the restart interrupts.
				SaveGameManager.RemoveTokens(mission.TokensToRestart);
				SaveGameManager.Save();
				Mission.Instance.Begin();
			}
		}
	}

	private void OnPhotosButtonClicked(GUIButton button)
	{
		m_isShowingPhotos = true;

		GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground("photos", false);
		GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_HubPhotos>());
	}

	private void OnAdbuttonClicked(GUIButton button)
	{
		// This flag tells OnOpening to restore the windows when the gift screen returns here.
		m_isWatchingAd = true;

		GUIScreen_HubGift screen = GUIScreen.Get<GUIScreen_HubGift>();
		screen.SetZoneId(adZoneId);

		GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground("gift", false);
		GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_HubGift>());
	}

	public override void OnLocationOriginChanged(Vector3 offset)
	{
		base.OnLocationOriginChanged(offset);
		// Keeps the smoothed position in the same frame of reference when the world origin is
		// shifted.
		m_filteredThreatTargetPos += offset;
	}

	protected override void Awake()
	{
		base.Awake();

		submitButton.Clicked += OnSubmitButtonClicked;
		playerName.AvatarChanged += OnPlayerAvatarChanged;
		playerName.NameChanged += OnPlayerNameChanged;

		// Active from Awake so the leaderboard object exists before the first Setup call uses it.
		leaderboardTransition.gameObject.SetActive(true);
	}

	public override void OnUpdate()
	{
		// Cull player when offscreen
		if ( Player.Instance ) 
		{
			int left = MainCamera.Instance.GetCameraLeftPosX(0f);
			int right = MainCamera.Instance.GetCameraRightPosX(0f);
			// A player more than the threshold outside the camera's horizontal edges is removed
			// from the game set.
			if ( Player.Instance.transform.position.x < left-cullPlayerOffScreenThreshold ||
				 Player.Instance.transform.position.x > right+cullPlayerOffScreenThreshold )
			{
				PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
			}
		}

		// Music replay low-pass
		if( !m_isMusicLowpassApplied && !SoundManager.Instance.IsPlayingSting() )
		{
			SoundManager.Instance.SetMusicLowpass(gameObject.name, true, true);
			m_isMusicLowpassApplied = true;
		}
	}

	//-----------------------------------------------------------------------------
	// Nested types

	[System.Serializable]
	public class Photo
	{
		public UITexture texture;
		public Transform pivot;

		private int m_screenshotId = 0;

		/// <summary>
		/// Reloading the same id does nothing. An id of 0 means empty, so Unload skips a slot that
		/// holds 0.
		/// </summary>
		public void Load(int screenshotId)
		{
			if(screenshotId != m_screenshotId)
			{
				Unload();
				
				m_screenshotId = screenshotId;
				
				Singleton<ScreenshotManager>.Instance.LoadThumbnailImage(texture, screenshotId);
				pivot.gameObject.SetActive(true);
			}
		}

		public void Unload()
		{
			if(m_screenshotId != 0)
			{
				Singleton<ScreenshotManager>.Instance.UnloadThumbnailImage(texture, m_screenshotId);
				m_screenshotId = 0;
				pivot.gameObject.SetActive(false);
			}
		}
	}
}
