using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads AdManager facade.
/// </summary>
public class AdManager_UnityAds : AdManager
{
	[System.Serializable]
	public class ZoneConfig
	{
		public string zoneName;
		public string apiZoneId;
	}

	public string googlePlayAppId;
	public ZoneConfig[] zones;

	private bool m_isSupported;
	private ShowOptions m_showOptions;

	/// <summary>
	/// Gets the identifier for this facade.
	/// </summary>
	/// <value>The identifier for this facade.</value>
	public override string Id {
		get { return "ua"; }
	}

	/// <summary>
	/// First match by zone name wins; null means the zone is not configured.
	/// </summary>
	private ZoneConfig GetZoneConfig(string zoneName) {
		for(int iZone = 0; iZone < zones.Length; ++iZone) {
			if (zoneName == zones[iZone].zoneName) {
				return zones[iZone];
			}
		}
		return null;
	}

	/// <summary>
	/// Called to ask the facade if an ad is available for the zone
	/// </summary>
	/// <returns><c>true</c> if this instance can show ad for zone the specified zoneId; otherwise, <c>false</c>.</returns>
	/// <param name="zoneId">Zone identifier.</param>
	protected override bool CanShowAdForZone(string zoneId, AdType adType) {
		if (m_isSupported) {
			switch (adType) {
				// Only Video and ForcedInterstitial are served; Offer and Playable are never
				// available.
				case AdType.Video: case AdType.ForcedInterstitial: {
					ZoneConfig zoneConfig = GetZoneConfig(zoneId);
					if (zoneConfig != null) {
						if (Advertisement.IsReady(zoneConfig.apiZoneId)) {
							return true;
						}
					}
					else {
						LogWarning("Missing zone config for " + zoneId, "CanShowAdForZone");
					}
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Called to ask the facade to show an ad for the zone
	/// </summary>
	protected override void DoShowAdForZone(string zoneId, AdType adType) {
		ZoneConfig zoneConfig = GetZoneConfig(zoneId);
		// Readiness is checked again at show time; if there is no config or the ad is not ready,
		// the show finishes as failed.
		if (zoneConfig != null && Advertisement.IsReady(zoneConfig.apiZoneId)) {
			Advertisement.Show(zoneConfig.apiZoneId, m_showOptions);
		}
		else {
			LogWarning("Missing zone config for " + zoneId, "DoShowAdForZone");
			HandleShowAdFinished(false);
		}
	}

	/// <summary>
	/// Only Finished counts as success; Skipped and Failed report false.
	/// </summary>
	private void OnShowComplete(ShowResult showResult) {
		HandleShowAdFinished(showResult == ShowResult.Finished);
	}

	// Use this for initialization
	protected override void Awake () {
		base.Awake();

		// Both SDK support and a non-Android-TV device are required; otherwise the SDK is never
		// initialized and m_showOptions stays null.
		m_isSupported = Advertisement.isSupported && !PlatformUtils.IsAndroidTV();

		if (!m_isSupported) {
			return;
		}

		Advertisement.Initialize(googlePlayAppId);
		// One ShowOptions is reused for every Show, routing each result to OnShowComplete.
		m_showOptions = new ShowOptions() {
			resultCallback = OnShowComplete
		};
	}
}
