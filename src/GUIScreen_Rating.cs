using UnityEngine;

/// <summary>
/// Prompts a store rating once per store and version, after enough runs and rank, and waits a set
/// number of runs after "not now".
/// </summary>
public class GUIScreen_Rating : GUIScreen
{
	private const int MinRank = 4;
	private const int MinRunsSinceLaunch = 2;
	private const int MinRunsSinceLastRating = 20;
	private const string RunsUntilNextRating = "runs_until_next_rating";
	private const string LastRatedVersionKeyBase = "rated_version_";

	[Header("Default")]
	public GameObject defaultContainer;
	public GUIButton okayButton;
	public GUIButton notNowButton;

	[Header("Google Play")]
	public GameObject googlePlayContainer;
	public GUIButton okayButton2;
	public GUIButton notNowButton2;

	private string m_storeLastRatedVersionKey;
	private int m_runsSinceLaunch;

	// Properties.
	public bool ShouldShow
	{
		get
		{
			// Never show on Android TV!
			if (PlatformUtils.IsAndroidTV())
				return false;

			// We can only show once per version.
			string v = SaveGameManager.GetString(m_storeLastRatedVersionKey);
			if (!string.IsNullOrEmpty(v))
				return false;

			// Store must be not null and able to open.
			if (!Singleton<StoreManager>.Instance || !Singleton<StoreManager>.Instance.CanOpenStore)
				return false;

			// We must have the min rank.
			RankManager rankManager = Singleton<RankManager>.Instance;
			// With MinRank 4, ranks 0 to 3 never see the prompt.
			if (rankManager.CurrentRank < MinRank)
				return false;

			// We must have done the min number of runs since launch.
			if (m_runsSinceLaunch < MinRunsSinceLaunch)
				return false;

			// The number of runs until next rating must be 0.
			if (PlayerPrefs.GetInt(RunsUntilNextRating, 0) > 0)
				return false;

			return true;
		}
	}

	// Public.
	public void ResetRatedVersion()
	{
		// Clears both the per-version block and the "not now" countdown, so the prompt can show
		// again.
		SaveGameManager.DeleteString(m_storeLastRatedVersionKey);
		SaveGameManager.DeleteProperty(RunsUntilNextRating);
	}

	public override void OnOpening()
	{
		base.OnOpening();
		// Only the Google Play layout is ever shown; its buttons and the default ones share one
		// handler.
		defaultContainer.SetActive(false);
		googlePlayContainer.SetActive(true);
	}

	/// <summary>
	/// Backing out counts as rated, so the prompt won't return for this version.
	/// </summary>
	public override bool OnBack()
	{
		// Save last rated version.
		SaveGameManager.SetString(m_storeLastRatedVersionKey, AppInfo.Version);
		SaveGameManager.Save();

		Title.Show(false);
		GUIScreenManager.PopScreen();
		return true;
	}

	/// <summary>
	/// After "not now", 20 started missions must pass before ShouldShow can be true again.
	/// </summary>
	private void OnButtonClicked(GUIButton button)
	{
		if (button == okayButton || button == okayButton2)
		{
			// Open the store.
			Singleton<StoreManager>.Instance.OpenStore();

			// Save last rated version.
			SaveGameManager.SetString(m_storeLastRatedVersionKey, AppInfo.Version);
			SaveGameManager.Save();
		}
		else if (button == notNowButton || button == notNowButton2)
		{
			// Reset the number of runs until next rating.
			PlayerPrefs.SetInt(RunsUntilNextRating, MinRunsSinceLastRating);
		}

		Title.Show(false);
		GUIScreenManager.PopScreen();
	}

	private void OnMissionStarted(Mission mission)
	{
		// Update the number of runs until next rating.
		int runsUntilNextRating = PlayerPrefs.GetInt(RunsUntilNextRating, 0);
		// Stops at 0, so the countdown never goes negative; 0 or a missing value means no wait.
		if (runsUntilNextRating > 0)
			PlayerPrefs.SetInt(RunsUntilNextRating, runsUntilNextRating - 1);

		// Update the number of runs since launch.
		++m_runsSinceLaunch;
	}

	// MonoBehaviour.
	protected override void Awake()
	{
		base.Awake();
		// The key is per store, so rating on one store does not block the prompt on another; it
		// must be set before ShouldShow or OnBack read it.
		m_storeLastRatedVersionKey = LastRatedVersionKeyBase + AppInfo.StoreName;

		// Events.
		Mission.MissionStarted += OnMissionStarted;
		okayButton.Clicked += OnButtonClicked;
		notNowButton.Clicked += OnButtonClicked;
		okayButton2.Clicked += OnButtonClicked;
		notNowButton2.Clicked += OnButtonClicked;
	}
}
