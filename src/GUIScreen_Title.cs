using UnityEngine;

/// <summary>
/// The title screen: the game's title over the mission's start, with the go button that begins the
/// run and, when the world hub is enabled, the way into the hub (a hint points at it until the
/// player has entered the hub once). Once the gift ad cached while the title loads is ready, it
/// offers it as a gift.
/// </summary>
public class GUIScreen_Title : GUIScreen
{
	public bool enableWorldHub = true;
	public CameraTargetSettings cameraTargetSettings;
	[Tooltip("Ad zone of the gift ad cached while the title loads")]
	public string adZoneId = "title_gift";
	public GUITransition adTransition;
	public GUIButton adButton;

	public bool ShouldShowHubHint
	{
		get { return IsOpen && enableWorldHub && PlayerPrefs.GetInt(GUIScreen_Hub.HasEnteredHubKey) == 0; }
	}

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.ApplySettings(cameraTargetSettings);
		return true;
	}

	public override void OnOpening()
	{
		base.OnOpening();

		Title.Show(false);
		// The gift's background is left up when the gift screen returns here, as on game over.
		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();
		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked += OnGoButtonClicked;
		GUIPiece.Get<GUIPiece_CommonGoButton>().Show();
		adButton.Clicked += OnAdButtonClicked;
		AdManager.AdLoaded += OnAdLoaded;
		OnAdLoaded();
	}

	public override void OnClosing()
	{
		base.OnClosing();

		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked -= OnGoButtonClicked;
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
		adButton.Clicked -= OnAdButtonClicked;
		AdManager.AdLoaded -= OnAdLoaded;
		adTransition.Hide();
	}

	/// <summary>
	/// The gift ad may be ready only after the title opened.
	/// </summary>
	private void OnAdLoaded()
	{
		if (GiftManager.Instance.IsGiftAdAvailable(adZoneId))
			adTransition.Show();
	}

	private void OnAdButtonClicked(GUIButton button)
	{
		GUIScreen_HubGift screen = GUIScreen.Get<GUIScreen_HubGift>();
		screen.SetZoneId(adZoneId);
		GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground("gift", false);
		GUIScreenManager.PushScreen(screen);
	}

	private void OnGoButtonClicked(GUIButton button)
	{
		Title.Hide();
		Mission.Instance.Begin();
	}
}
