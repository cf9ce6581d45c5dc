using UnityEngine;

public class GUIScreen_SaveGameConflict : GUIScreen
{
	public float delayBeforeResolve = 2f;
	public string infoLabelTerm = "UPDATING_SAVE_GAME";
	public float infoLabelShowDuration = 3f;

	private bool m_hasFadedOut = false;

	// Properties.
	public bool ShouldShow
	{
		get
		{
			// If a save game conflict needs to be resolved, trigger this screen.
			OnlineTask_DownloadSaveGame task = OnlineManager.Instance.CurrentTask as OnlineTask_DownloadSaveGame;
			return task != null && task.HasIdConflict;
		}
	}

	// Public.
	public override void OnOpening()
	{
		base.OnOpening();

		// Setup info label.
		GUIPiece.Get<GUIPiece_ScreenOverlay>().SetupInfoLabel(infoLabelTerm, infoLabelShowDuration);

		// Fade out before resolving the conflict.
		m_hasFadedOut = false;

		Singleton<ScreenTransitionManager>.Instance.FadeOut(OnFadedOut, Mission.Instance.transitionName, false);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Resolve conflict after a delay.
		if (m_hasFadedOut && !IsTransitioning && TimeSinceOpen > delayBeforeResolve)
		{
			OnlineTask_DownloadSaveGame task = OnlineManager.Instance.CurrentTask as OnlineTask_DownloadSaveGame;
			// If the download task is gone by then, go back to the title load screen.
			if (task != null)
				task.ResolveIdConflict();
			else
				GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
		}
	}

	private void OnFadedOut()
	{
		m_hasFadedOut = true;
	}
}
