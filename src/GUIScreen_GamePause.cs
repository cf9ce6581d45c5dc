using UnityEngine;

/// <summary>
/// Pause menu: it freezes game time, lowers the music and offers home, restart, resume, photo and
/// sound toggles.
/// </summary>
public class GUIScreen_GamePause : GUIScreen
{
	//-------------------------------------------------------------------------
	// Serialized

	public CameraTargetSettings cameraTargetSettings;

	[Header("Buttons")]
	public GUIButton homeButton;
	public GUIButton restartButton;
	public GUIButton tokenRestartButton;
	public GameObject tokenRestartFreeObject;
	public GUIButton resumeButton;
	public GUIButton photoButton;
	public GUIButton musicButton;
	public GUIButton sfxButton;
	public Sound tokenRestartClickedSound;

	[Header("Distance")]
	public GUITransition distanceTransition;
	public UILabel distanceLabel;
	public UILabel distanceUnitsLabel;
	public string metreText = "METRE";
	public string metresText = "METRES";
    
	[Header("Multiplayer")]
	public SpeechBag speechOnBored;

	//-------------------------------------------------------------------------
	// GUIScreen overrides

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		// if we're coming from photo mode then don't change the camera
		return GUIScreen.Get<GUIScreen_GamePhoto>().UpdateCameraTarget(deltaTime, elapsedTime, initialTarget, ref currentTarget);
	}
	
	public override bool UseCameraShake()
	{
		return false;
	}
	
	public override bool GetCameraRotation(ref Quaternion targetRotation)
	{
		// if we're coming from photo mode then don't change the camera rotation
		return false;
	}

	public void OpenAndTakePhoto()
	{
	}

	public override void OnOpening()
	{
		base.OnOpening();

		// Uses its own time-scale key, so the pause and the reconnect screen set and release time
		// separately.
		TimeSpelraTixager.SetTimeScale("game_pause", 0.0f);
		SoundManager.Instance.SetMusicLowpass(gameObject.name, true, true);

		// Closing the menu cancels this speech.
		speechOnBored.Speak(0);

		// Setup buttons
		photoButton.gameObject.SetActive(Mission.Instance.AllowPhotos);

		if(Mission.Instance.AllowRestart)
		{
			if(Mission.Instance.tokensToPlay > 0)
			{
				restartButton.gameObject.SetActive(false);
				tokenRestartButton.gameObject.SetActive(true);
				int tokensToRestart = Mission.Instance.TokensToRestart;
				tokenRestartFreeObject.SetActive(tokensToRestart == 0);
				// Same cost rule as the game-over screen: shown as free at zero cost, and disabled
				// while the player has too few tokens.
				tokenRestartButton.IsDisabled = (SaveGameManager.Tokens < tokensToRestart);
			}
			else
			{
				restartButton.gameObject.SetActive(true);
				tokenRestartButton.gameObject.SetActive(false);
			}
		}
		else
		{
			restartButton.gameObject.SetActive(false);
			tokenRestartButton.gameObject.SetActive(false);
		}

		if ( Mission.Instance is Mission_Escape )
		{
			int distance = Mission.Instance.CurrentDistance;
			distanceLabel.text = distance.ToString("N0");
			// The singular unit is used only for exactly 1.
			GUIUtils.SetTerm(distanceUnitsLabel, distance == 1 ? metreText : metresText);
			distanceTransition.Show();
		}

		GUIScreen.Get<GUIScreen_GamePhoto>().touchInteraction.Reset();

		musicButton.IsSelected = SoundManager.Instance.MusicEnabled;
		sfxButton.IsSelected = SoundManager.Instance.SFXEnabled;

		Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;

		// Save game just in case the app is killed or the user navigates away while paused.
		SaveGameManager.Save();

		// Preload our interstitial in case we decide to restart the mission, next interstitial will be shown without stalling
		if(Mission.Instance is Mission_Singleplayer)
		{
			AdManager.CacheAd("interstitial_restart", AdType.ForcedInterstitial); // preload interstitial for restart
		}
	}

	public override void OnOpened()
	{
		base.OnOpened();

		// Register touch events.
		homeButton.Clicked += OnButtonClick;
		// Clicks are registered only once the screen is fully open, so taps during the opening
		// transition are ignored.
		restartButton.Clicked += OnButtonClick;
		tokenRestartButton.Clicked += OnButtonClick;
		resumeButton.Clicked += OnButtonClick;
		photoButton.Clicked += OnButtonClick;
		musicButton.Clicked += OnButtonClick;
		sfxButton.Clicked += OnButtonClick;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		SoundManager.Instance.SetMusicLowpass(gameObject.name, false, false);
		speechOnBored.CancelSpeak();

		// Unregister touch events.
		homeButton.Clicked -= OnButtonClick;
		restartButton.Clicked -= OnButtonClick;
		tokenRestartButton.Clicked -= OnButtonClick;
		resumeButton.Clicked -= OnButtonClick;
		photoButton.Clicked -= OnButtonClick;
		musicButton.Clicked -= OnButtonClick;
		sfxButton.Clicked -= OnButtonClick;

		Singleton<NetClient>.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
	}

	public override void OnClosed()
	{
		base.OnClosed();

		TimeSpelraTixager.SetTimeScale("game_pause", 1.0f);
	}

	public override bool OnBack()
	{
		Mission.Instance.Resume();
		return true;
	}

	private void OnButtonClick(GUIButton button)
	{
		if ( button == homeButton )
		{
			Mission.Instance.Abort();
		}
		else if ( button == restartButton )
		{
			Mission.Instance.Restart();
		}
		else if ( button == tokenRestartButton )
		{
			// The cost is checked again at click time; tokens are removed and saved before the
			// restart.
			if ( SaveGameManager.Tokens >= Mission.Instance.TokensToRestart )
			{
				SoundManager.Instance.PlaySound(tokenRestartClickedSound, SoundGroup.UI);
				SaveGameManager.RemoveTokens(Mission.Instance.TokensToRestart);
				SaveGameManager.Save();
				Mission.Instance.Restart();
			}
		}
		else if ( button == resumeButton )
		{
			Mission.Instance.Resume();
		}
		else if ( button == photoButton )
		{
			TrickShotManager.Instance.TakePauseTrickShot();
		}
		else if ( button == musicButton )
		{
			// The button's selected state is read after the click and becomes the setting.
			SoundManager.Instance.MusicEnabled = musicButton.IsSelected;
		}
		else if ( button == sfxButton )
		{
			SoundManager.Instance.SFXEnabled = sfxButton.IsSelected;
		}
	}

	private void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		BlackboardScreenState screenState = clientBlackboard.ScreenState;
		// When the network blackboard reports the game screen, the pause menu is popped so this
		// client follows the shared state.
		switch ( screenState )
		{
			case BlackboardScreenState.Game:
				GUIScreenManager.PopScreen();
				break;
		}
	}
}
