using UnityEngine;

public class AdManager_MNectar : AdManager
{
    [System.Serializable]
    public class ZoneConfig
    {
        public string zoneId;
        public string adUnitId;
    }

    [System.Serializable]
    public class AppConfig
    {
        public ZoneConfig[] zones;
    }

    public AppConfig    appStore;
    public AppConfig    googlePlay;
    public AppConfig    undefined;

    public override string Id { get { return "mn"; } }

    AppConfig CurrentAppConfig
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? appStore : googlePlay; }
    }

    ZoneConfig GetZoneConfig(string zoneId)
    {
        foreach (ZoneConfig config in CurrentAppConfig.zones)
        {
            if (zoneId == config.zoneId)
            {
                return config;
            }
        }
        return null;
    }

    /// <summary>
    /// Callbacks give only the ad unit id. Ids that are not configured are ignored, so another
    /// app's units do not affect zone state.
    /// </summary>
    ZoneConfig GetZoneConfigForAdUnitId(string adUnitId)
    {
        foreach (ZoneConfig config in CurrentAppConfig.zones)
        {
            if (adUnitId == config.adUnitId)
            {
                return config;
            }
        }

        return null;
    }

    bool    m_isSupported;
    bool    m_failShowAdNextFrame = false;

    /// <summary>
    /// Returns true once the request is sent, not when it loads. A failed load comes back through
    /// OnRewardableFailed.
    /// </summary>
    protected override bool CacheAdForZone(string zoneId, AdType adType)
    {
        if (m_isSupported && adType == AdType.Playable)
        {
            ZoneConfig zoneConfig = GetZoneConfig(zoneId);
            if (zoneConfig != null)
            {
                MNectar.requestRewardable(zoneConfig.adUnitId);

                return true;
            }
        }
        return false;
    }

    protected override bool CanShowAdForZone(string zoneId, AdType adType)
    {
        if (adType != AdType.Playable || !m_isSupported)
        {
            return false;
        }

        ZoneConfig zoneConfig = GetZoneConfig(zoneId);
        if (zoneConfig != null)
        {
            if (MNectar.isRewardableReady(zoneConfig.adUnitId))
            {
                return true;
            }
            else
            {
                MNectar.requestRewardable(zoneConfig.adUnitId);
            }
        }

        return false;
    }

    protected override void DoShowAdForZone(string zoneId, AdType adType)
    {
        ZoneConfig zoneConfig = GetZoneConfig(zoneId);
        if (zoneConfig != null)
        {
            if (MNectar.isRewardableReady(zoneConfig.adUnitId))
            {
                MNectar.showRewardable(zoneConfig.adUnitId);
                return;
            }
        }

        HandleShowAdFinished(false);
    }

    void OnInitialized()
    {
    }

    void OnFailedToInitialize()
    {
    }

    void OnRewardableLoaded(string adUnitId)
    {
        ZoneConfig zoneConfig = GetZoneConfigForAdUnitId(adUnitId);
        if (zoneConfig != null)
        {
            HandleAdLoaded();
        }
    }

    void OnRewardableFailed(string adUnitId)
    {
        ZoneConfig zoneConfig = GetZoneConfigForAdUnitId(adUnitId);
        if (zoneConfig != null)
        {
            // Passing the zone retries only that zone, leaving this manager's other pending zones
            // alone.
            HandleAdFailedToLoad(this, zoneConfig.zoneId);
        }
    }

    /// <summary>
    /// The result is deferred one frame so a reward event arriving right after the close can still
    /// mark the ad as shown.
    /// </summary>
    void OnRewardableDidDismiss(string adUnitId)
    {
        // On Android the reward comes after the close event
        m_failShowAdNextFrame = true;
    }

    void OnRewardableShouldRewardUser(string adUnitId, string rewardType, string rewardAmount)
    {
        // Clearing the flag stops Update from reporting a failure after the reward.
        m_failShowAdNextFrame = false;
        HandleShowAdFinished(true);
    }

    protected override void Awake()
    {
        base.Awake();

        // Awake on the base still runs first, so the manager stays in the queue even when
        // unsupported. CanShowAdForZone then always refuses it.
        m_isSupported = !PlatformUtils.IsAndroidTV();
        if (!m_isSupported) return;

        MNectarManager.onRewardableLoadedEvent += OnRewardableLoaded;
        MNectarManager.onRewardableFailedEvent += OnRewardableFailed;
        MNectarManager.onRewardableDidDismissEvent += OnRewardableDidDismiss;
        MNectarManager.onRewardableShouldRewardUserEvent += OnRewardableShouldRewardUser;
    }

    /// <summary>
    /// Reports failure if no reward arrived in the frame after the close.
    /// </summary>
    void Update()
    {
        // On Android the reward comes after the close event
        if (m_failShowAdNextFrame)
        {
            m_failShowAdNextFrame = false;
            HandleShowAdFinished(false);
        }
    }
}
