using UnityEngine;

/// <summary>
/// Restart screen: pauses play on open, waits for any advert and the opening transition, then fades
/// out, clears the run and raises ReadyToRestart.
/// </summary>
public class GUIScreen_GameRestart : GUIScreen
{
	public System.Action ReadyToRestart;

	private bool m_hasStartedScreenCapture;

	public override bool UseCameraShake() { return false; }

	public override void OnOpening()
	{
		base.OnOpening();

		// set paused before a single game frame has played
		TimeSpelraTixager.SetTimeScale("game_restart", 0f);

		// initialise our random seed with unity's current default state
		RandomUtils.InitialSeed = UnityEngine.Random.seed;

		m_hasStartedScreenCapture = false;
	}

	public override void OnOpened()
	{
		base.OnOpened();

		// show ad
		if(Mission.Instance is Mission_Singleplayer)
		{
			AdManager.ShowAd("interstitial_restart", AdType.ForcedInterstitial, null);
		}
	}

	public override void OnClosed()
	{
		base.OnClosed();

		// Releases the "game_restart" pause taken in OnOpening; other keys may still hold time
		// scale elsewhere.
		TimeSpelraTixager.SetTimeScale("game_restart", 1f);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// ensure we're completely faded out before requesting the screen capture in fog around
		// objects etc may not have been updated if a clip animation is still playing through
		if (!IsTransitioning && !m_hasStartedScreenCapture && !AdManager.IsShowingAd)
		{
			m_hasStartedScreenCapture = true;
			Singleton<ScreenTransitionManager>.Instance.FadeOut(OnFadedOut, Mission.Instance.transitionName, false);
		}
	}

	void OnFadedOut()
	{
		// clean things out before starting a new game
		PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
		SoundManager.Instance.StopMusic();

		CommentManager.Instance.IncrementRuns();

		// ready to restart
		if (ReadyToRestart != null)
		{
			ReadyToRestart();
		}
	}
}
