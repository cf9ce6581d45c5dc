using System;

/// <summary>
/// Supersonic AdManager facade.
/// </summary>
public class AdManager_Supersonic : AdManager
{
	[System.Serializable]
	public class AppConfig
	{
		public string appKey;
	}

	public AppConfig appStore;
	public AppConfig googlePlay;
	public AppConfig amazon;
	public AppConfig undefined;

	private bool m_isShowingVideo;
	private bool m_wasVideoRewarded;

	/// <summary>
	/// Gets the identifier for this facade.
	/// </summary>
	/// <value>The identifier for this facade.</value>
	public override string Id {
		get { return "ss"; }
	}

	private AppConfig CurrentAppConfig {
		get {
            return googlePlay;
		}
	}

	/// <summary>
	/// Called to ask the facade if an ad is available for the zone
	/// </summary>
	/// <returns><c>true</c> if this instance can show ad for zone the specified zoneId; otherwise, <c>false</c>.</returns>
	/// <param name="zoneId">Zone identifier.</param>
	protected override bool CanShowAdForZone(string zoneId, AdType adType) {
        // Never reports an ad as available, so this facade does not show ads.
        return false;
	}

	/// <summary>
	/// Called to ask the facade to show an ad for the zone
	/// </summary>
	protected override void DoShowAdForZone(string zoneId, AdType adType) {
		// Any show request finishes immediately as a failure.
		HandleShowAdFinished(false);
	}
	// Use this for initialization
	protected override void Awake () {
		base.Awake();
	}
}
