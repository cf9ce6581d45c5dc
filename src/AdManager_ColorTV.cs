using UnityEngine;
using System.Collections.Generic;
using ColorTvPlugin;

public class AdManager_ColorTV : AdManager 
{
	/* Code added by ColorTV - START */
	[System.Serializable]
	public class ZoneConfig
	{
		public string zoneId;
		public string placementId;
	}

	[System.Serializable]
	public class AppConfig
	{
		public string appId;
	}
		
	public AppConfig appStore;
	public AppConfig googlePlay;
	public AppConfig amazon;
	public AppConfig undefined;

	public ZoneConfig[] zones;

	public override string Id { get { return "co"; } }

	AppConfig CurrentAppConfig
	{
		get { return googlePlay; }
	}

	ZoneConfig GetZoneConfig(string zoneName)
	{
		for(int i=0; i<zones.Length; i++)
		{
			if (zoneName == zones[i].zoneId)
			{
				return zones [i];
			}
		}
		return null;
	}
	/* Code added by ColorTV - END */

	bool m_isSupported = false;
	string m_showingPlacementId = string.Empty;

	List<string> m_loadedPlacementIds = new List<string>();

	protected override bool CacheAdForZone(string zoneId, AdType adType)
	{
		if (!m_isSupported || (adType != AdType.ForcedInterstitial && adType != AdType.Playable && adType != AdType.Offer)) return false;

		ZoneConfig zoneConfig = GetZoneConfig(zoneId);
		if (zoneConfig != null)
		{
			if (m_loadedPlacementIds.Contains(zoneConfig.placementId))
			{
				// Already loaded
			}
			else
			{
				ColorTv.LoadAd(zoneConfig.placementId);
				return true;
			}
		}
		return false;
	}

	protected override bool CanShowAdForZone(string zoneId, AdType adType)
	{
		if (!m_isSupported || (adType != AdType.ForcedInterstitial && adType != AdType.Playable && adType != AdType.Offer)) return false;

		ZoneConfig zoneConfig = GetZoneConfig(zoneId);
		if (zoneConfig != null)
		{
			if (m_loadedPlacementIds.Contains(zoneConfig.placementId))
			{
				return true;
			}
			else
			{
				ColorTv.LoadAd(zoneConfig.placementId);
			}
		}
		return false;
	}

	protected override void DoShowAdForZone(string zoneId, AdType adType)
	{		
		ZoneConfig zoneConfig = GetZoneConfig(zoneId);

		if (zoneConfig != null)
		{
			if (m_loadedPlacementIds.Contains(zoneConfig.placementId))
			{
				m_showingPlacementId = zoneConfig.placementId;
				ColorTv.ShowAd(zoneConfig.placementId);
				return;
			}
		}

		HandleShowAdFinished(false);
	}

	void OnAdFailedToShow(string zoneId)
	{
		m_showingPlacementId = string.Empty;
		HandleShowAdFinished(false);
	}

	public void OnAdLoaded(string placementId)
	{
        m_loadedPlacementIds.Add(placementId);

        HandleAdLoaded();
	}

	public void OnAdClosed(string placementId, bool watched)
	{
        m_loadedPlacementIds.Remove(placementId);
        m_showingPlacementId = string.Empty;

        HandleShowAdFinished(watched);
	}

	public void OnError(ColorTvError error)
	{
		m_loadedPlacementIds.Remove(error.PlacementId);
		if (!string.IsNullOrEmpty(m_showingPlacementId) && m_showingPlacementId == error.PlacementId)
		{			
			m_showingPlacementId = string.Empty;
			HandleShowAdFinished(false);
		}
	}

	public void OnAdExpired(string placementId)
	{
		m_loadedPlacementIds.Remove(placementId);
	}

	void OnCurrencyEarned(ColorTvCurrency currency)
	{
        string transactionId = "colortv-";
        transactionId = SaveGameManager.GenerateUniqueTransactionId(transactionId);
        SaveGameManager.AddPendingReward(transactionId, currency.Type, currency.Amount, string.Empty);
	}
		
	protected override void Awake()
    {
        base.Awake();

		m_isSupported = PlatformUtils.IsAndroidTV();
		if (!m_isSupported) return;

		ColorTvCallbacks.AdLoaded += OnAdLoaded;
		ColorTvCallbacks.AdClosed += OnAdClosed;
		ColorTvCallbacks.AdError += OnError;
		ColorTvCallbacks.AdExpired += OnAdExpired;
        ColorTvCallbacks.CurrencyEarned += OnCurrencyEarned;

        ColorTv.SetRecordAudioEnabled(false);

		#if UNITY_ANDROID
		ColorTv.Init(googlePlay.appId);
		#endif
	}
}
