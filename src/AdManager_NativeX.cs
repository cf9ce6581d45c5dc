using NativeX.UnityPlugin;

/// <summary>
/// NativeX AdManager facade.
/// </summary>
public class AdManager_NativeX : AdManager
{
	[System.Serializable]
	public class ZoneConfig
	{
		public string zoneName;
		public string apiZoneId;
	}

	[System.Serializable]
	public class AppConfig
	{
		public string appId;
		public ZoneConfig[] zones;
	}

	public AppConfig appStore;
	public AppConfig googlePlay;
	public AppConfig undefined;
	public UnityEngine.GameObject nativeXHandlerPrefab;

	private bool m_isSupported;

	/// <summary>
	/// Gets the identifier for this facade.
	/// </summary>
	/// <value>The identifier for this facade.</value>
	public override string Id {
		get { return "nx"; }
	}

	/// <summary>
	/// Resolves to the App Store config on iOS devices and to the Google Play config otherwise,
	/// so zone lookups search the zones for the device platform.
	/// </summary>
	private AppConfig CurrentAppConfig {
		get {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
                return appStore;
            }
            return googlePlay;
		}
	}

	/// <summary>
	/// Linear search by game zone name; the first match wins, and null means the zone is not
	/// configured.
	/// </summary>
	private ZoneConfig GetZoneConfig(string zoneName) {
		AppConfig appConfig = CurrentAppConfig;
		ZoneConfig[] zones = appConfig.zones;
		for(int iZone = 0; iZone < zones.Length; ++iZone) {
			if (zoneName == zones[iZone].zoneName) {
				return zones[iZone];
			}
		}
		return null;
	}

	/// <summary>
	/// Reverse lookup from the SDK zone id, so SDK callbacks can be reported under the game's zone
	/// name.
	/// </summary>
	private ZoneConfig GetZoneConfigForId(string apiZoneId) {
		AppConfig appConfig = CurrentAppConfig;
		ZoneConfig[] zones = appConfig.zones;
		for(int iZone = 0; iZone < zones.Length; ++iZone) {
			if (apiZoneId == zones[iZone].apiZoneId) {
				return zones[iZone];
			}
		}
		return null;
	}

	/// <summary>
	/// Tell the ad facade to cache an ad for a zone.
	/// </summary>
	protected override bool CacheAdForZone(string zoneId, AdType adType) {
		// On Android TV, or for any other ad type, nothing is fetched and false is returned.
		if (m_isSupported) {
			switch (adType) {
				case AdType.Video:
				case AdType.Offer:
				case AdType.ForcedInterstitial: {
					ZoneConfig zoneConfig = GetZoneConfig(zoneId);
					if (zoneConfig != null) {
						NativeXPlugin.FetchAd(zoneConfig.apiZoneId);
						return true;
					}
					break;
				}
			}
		}

		return false;		
	}

	/// <summary>
	/// Called to ask the facade if an ad is available for the zone
	/// </summary>
	/// <returns><c>true</c> if this instance can show ad for zone the specified zoneId; otherwise, <c>false</c>.</returns>
	/// <param name="zoneId">Zone identifier.</param>
	protected override bool CanShowAdForZone(string zoneId, AdType adType) {
		if (m_isSupported) {
			switch (adType) {
				case AdType.Video:
				case AdType.Offer:
				case AdType.ForcedInterstitial: {
					ZoneConfig zoneConfig = GetZoneConfig(zoneId);
					if (zoneConfig != null) {
						// Ad is already fetched
						if (NativeXPlugin.IsAdFetched(zoneConfig.apiZoneId)) {
							return true;
						}

						// Ad is not yet fetched, so fetch it.
						NativeXPlugin.FetchAd(zoneConfig.apiZoneId);

						// On offers, we can display an "investigating" message, so don't require a fetch.
						if (adType == AdType.Offer) {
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
		// A successful ShowAd returns here; completion then arrives through OnAdDismissed or
		// OnAdFailedToShow. A missing config or a refused show finishes at once as failed.
		ZoneConfig zoneConfig = GetZoneConfig(zoneId);
		if (zoneConfig != null) {
			if (NativeXPlugin.ShowAd(zoneConfig.apiZoneId)) {
				return;
			}
		}
		else {
			LogWarning("Missing zone config for " + zoneId, "DoShowAdForZone");
		}

		HandleShowAdFinished(false);
	}

	private void OnInitialized() {
	}

	private void OnFailedToInitialize() {
	}

	void OnUserRedirected(string apiZoneId) {
	}

	/// <summary>
	/// The zone is not passed on, so a fetch for any zone signals a load.
	/// </summary>
	void OnAdFetched(string apiZoneId) {
		HandleAdLoaded();
	}

	/// <summary>
	/// Fetch failures for ids not in the config are only logged, never reported as load failures.
	/// </summary>
	void OnAdFetchFailed(string apiZoneId) {
		ZoneConfig zoneConfig = GetZoneConfigForId(apiZoneId);
		if (zoneConfig != null) {
			HandleAdFailedToLoad(this, zoneConfig.zoneName);		
		}
		else {
			LogWarning("Missing zone config for " + apiZoneId, "OnAdFetchFailed");
		}
	}

	void OnAdConverted(string zoneId) {
	}

	/// <summary>
	/// A dismissal always counts as a successful show, whether or not it converted.
	/// </summary>
	void OnAdDismissed(string zoneId, bool converted) {
		HandleShowAdFinished(true);
	}

	void OnAdFailedToShow(string zoneId) {
		HandleShowAdFinished(false);
	}

	/// <summary>
	/// Rewards are paired with receipts by position. For example, 3 rewards and 2 receipts give
	/// "nativex-" plus receipt 0, "nativex-" plus receipt 1, and a generated unique id for the
	/// third.
	/// </summary>
	void OnRewardAvailable(NativeXRewardData data) {
		int index = 0;
		foreach (NativeXReward reward in data) {
			const string prefix = "nativex-";
			string transactionId = prefix;
			if (index < data.Receipts.Count) {
				transactionId += data.Receipts[index];
			}
			else {
				transactionId = SaveGameManager.GenerateUniqueTransactionId(prefix);
			}

			SaveGameManager.AddPendingReward(transactionId, reward.RewardId, (int)reward.Amount, string.Empty);
			++index; // Track index to add unique transaction ids
		}
	}

	// Use this for initialization
	protected override void Awake () {
		base.Awake();
		// On Android TV no handler is created, no events are registered and the SDK is never
		// initialized.
		m_isSupported = !PlatformUtils.IsAndroidTV();

		if (!m_isSupported) {
			return;
		}

		// Create the NativeX event handler object
		UnityEngine.GameObject handlerGO = UnityEngine.Object.Instantiate(nativeXHandlerPrefab);
		// Unity gives instances a "(Clone)" suffix, so the prefab's name is copied to the
		// instance.
		handlerGO.name = nativeXHandlerPrefab.name;

		// Register for events
		NativeXPlugin.SDKInitialized += OnInitialized;
		NativeXPlugin.SDKFailedToInitialize += OnFailedToInitialize;
		NativeXPlugin.UserRedirected += OnUserRedirected;
		NativeXPlugin.AdFetched += OnAdFetched;
		NativeXPlugin.AdFetchFailed += OnAdFetchFailed;
		NativeXPlugin.AdConverted += OnAdConverted;
		NativeXPlugin.AdDismissed += OnAdDismissed;
		NativeXPlugin.AdFailedToShow += OnAdFailedToShow;
		NativeXPlugin.RewardAvailable += OnRewardAvailable;

		// Intialize with the app ids for both platforms
		NativeXAndroid nativeXAndroid = new NativeXAndroid(googlePlay.appId, "samplepublisher");
		NativeXiOS nativeXiOS = new NativeXiOS(appStore.appId, "samplepublisher");
		NativeXPlugin.Initialize(nativeXAndroid, nativeXiOS);
	}
}
