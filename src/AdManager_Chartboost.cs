using UnityEngine;

public class AdManager_Chartboost : AdManager
{
    [System.Serializable]
    public class ChartboostApp
    {
        public string id;
        public string signature;
    }

    /// <summary>
    /// Seconds to wait after resume before treating the ad as dismissed.
    /// </summary>
    const float WorkaroundResumeDelay = 3f;

    public ChartboostApp appStore;
    public ChartboostApp googlePlay;
    public ChartboostApp amazon;

    public override string Id { get { return "cb"; } }

    bool m_isSupported;
    bool m_isShowingInterstitial = false;

    bool m_hasResumedAfterPause = false;
    float m_resumeAfterPauseTime = 0f;

    protected override bool CacheAdForZone(string zoneId, AdType adType)
    {
        return false;
    }

    protected override bool CanShowAdForZone(string zoneId, AdType adType)
    {
        return false;
    }

    protected override void DoShowAdForZone(string zoneId, AdType adType)
    {
        FinaliseInterstitial(false);
    }

    void DidFailToCacheInterstitial(string zoneId, string error)
    {
    }

    void DidFinishInterstitial(string zoneId, string reason)
    {
        // Any reason other than "dismiss" is taken as shown.
        bool shown = reason != "dismiss"; // assume
        FinaliseInterstitial(shown);
    }

    void OnApplicationPause(bool pause)
    {
        // Chartboost callbacks don't work when swiping out to resume while the ad is active, so use their resume style callback and delay to check for showing (this callback occurs before native events so it works in iOS)
        if (m_isShowingInterstitial && !pause)
        {
            m_hasResumedAfterPause = true;
            m_resumeAfterPauseTime = Time.realtimeSinceStartup;
        }
    }

    void WorkaroundFinaliseInterstitialAfterUnpause()
    {
        FinaliseInterstitial(false);
    }

    /// <summary>
    /// The flag makes sure HandleShowAdFinished is called at most once per ad.
    /// </summary>
    void FinaliseInterstitial(bool shown)
    {
        if (m_isShowingInterstitial)
        {
            m_isShowingInterstitial = false;
            HandleShowAdFinished(shown);
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    void Update()
    {
        // Fires only if no native close event arrived within the delay after resume.
        if (m_isShowingInterstitial && m_hasResumedAfterPause && Time.realtimeSinceStartup >= (m_resumeAfterPauseTime + WorkaroundResumeDelay))
        {
            FinaliseInterstitial(false);
        }
    }
}
