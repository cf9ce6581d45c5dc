using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;
using Prime31;

/// <summary>
/// Base for ad network adapters. Every instance registers itself in Awake, and the static members
/// choose which network serves each zone by walking a shared queue in order.
/// </summary>
public abstract class AdManager : MonoBehaviour
{
    public delegate void ShowAdFinishedDelegate(bool shown);

    public delegate void ShowOfferFinishedDelegate();

    public static Action AdLoaded;

    /// <summary>
    /// Every adapter that has run Awake. SetConfig looks managers up here by Id, so a manager
    /// removed from the queue can still be configured.
    /// </summary>
    static List<AdManager> s_instances = new List<AdManager>();
    /// <summary>
    /// Order in which networks are tried. A manager is removed when it reaches its session cap and
    /// moved to the end when it reaches its cycle cap.
    /// </summary>
    static List<AdManager> s_queue = new List<AdManager>();

    class PendingAd
    {
        public string zoneId;
        public AdType adType;
        public AdManager adManager;
    }

    /// <summary>
    /// Remembers which network was last asked to cache each zone and ad type pair. CacheNextAdForZone
    /// adds an entry the first time a pair is cached and reuses it afterwards.
    /// </summary>
    static List<PendingAd> s_pendingAds = new List<PendingAd>();

    int m_cycleViews = 0;
    int m_sessionViews = 0;
    int m_cycleCap = 1;
    /// <summary>
    /// A negative session cap means unlimited. A cycle cap of 1 rotates the queue after every view.
    /// </summary>
    int m_sessionCap = -1;

    static bool s_cycle = true;

    static List<string> s_ignoredZones = new List<string>();
    /// <summary>
    /// MinValue lets interstitials show right away until SetConfig sets the first delay.
    /// </summary>
    static float s_nextInterstitialTime = float.MinValue;

    static float s_successGraceDuration = 30f;

    static float s_interstitialInitialDelay = 0f;
    static float s_interstitialRepeatDelay = 0f;

    public static List<AdManager> Instances { get { return s_instances; } }
    static bool s_isShowingAd = false;
    public static bool IsShowingAd { get { return s_isShowingAd; } }

    public abstract string Id { get; }

    /// <summary>
    /// An empty config queue keeps the current order. Ids with no matching instance are dropped
    /// silently.
    /// </summary>
    public static void SetConfig(OnlineAdsConfig config)
    {
        // Cache queue
        if (config.Queue.Count > 0)
        {
            s_queue.Clear();

            foreach (string managerId in config.Queue)
            {
                AdManager instance = s_instances.Find((i) => { return i.Id == managerId; });
                if (instance)
                {
                    s_queue.Add(instance);
                }
            }
        }

        // Cache config
        foreach (var pair in config.ManagerConfigDict)
        {
            AdManager instance = s_instances.Find((i) => { return i.Id == pair.Key; });
            if (instance)
            {
                instance.m_cycleCap = pair.Value.cycleCap;
                instance.m_sessionCap = pair.Value.sessionCap;
            }
        }

        // Ad cycling
        s_cycle = config.Cycle;

        // Ignored zones
        s_ignoredZones.Clear();
        s_ignoredZones.AddRange(config.IgnoredZones);

        // Delays
        s_successGraceDuration = config.SuccessGraceDuration;
        
        s_interstitialInitialDelay = config.InterstitialInitialDelay;
        s_interstitialRepeatDelay = config.InterstitialRepeatDelay;
        // The initial delay counts from the moment the config is applied, not from app start. For
        // example, SetConfig at 12s with a 60s delay allows interstitials from 72s.
        s_nextInterstitialTime = Time.realtimeSinceStartup + s_interstitialInitialDelay;
    }

    static AdManager GetPendingAdManager(string zoneId, AdType adType)
    {
        PendingAd pendingAd = s_pendingAds.Find(p => { return p.zoneId == zoneId && p.adType == adType; });
        return (pendingAd != null) ? pendingAd.adManager : null;
    }

    public static void CacheAd(string zoneId, AdType adType)
    {
        // Skipping the cache here avoids fetching interstitials that the purchase check or the
        // repeat delay would block from showing.
        if (adType == AdType.ForcedInterstitial && !CanShowInterstitials()) return;

        if (s_ignoredZones.Contains(zoneId)) return;

        AdManager instance = GetPendingAdManager(zoneId, adType);
        if (instance != null)
        {
            instance.CacheAdForZone(zoneId, adType);
        }
        else
        {
            CacheNextAdForZone(zoneId, adType);
        }
    }

    static void CacheNextAdForZone(string zoneId, AdType adType)
    {
        PendingAd pendingAd = s_pendingAds.Find(p => { return p.zoneId == zoneId && p.adType == adType; });
        if (pendingAd == null)
        {
            pendingAd = new PendingAd() { zoneId = zoneId, adType = adType };
            s_pendingAds.Add(pendingAd);
        }
        CacheNextAdForZone(pendingAd);
    }

    /// <summary>
    /// Tries queue members in order until one accepts the cache. If a manager was already pending,
    /// the loop skips that manager, so every other manager in the queue is tried.
    /// If none accepts, the pending manager is cleared.
    /// </summary>
    static void CacheNextAdForZone(PendingAd pendingAd)
    {
        AdManager failedManager = pendingAd.adManager;

        foreach (AdManager instance in s_queue)
        {
            if (instance == failedManager)
            {
                continue;
            }

            pendingAd.adManager = instance;
            if (instance.CacheAdForZone(pendingAd.zoneId, pendingAd.adType))
            {
                return;
            }
        }

        // Failed to cache
        pendingAd.adManager = null;
    }

    protected static void HandleAdLoaded()
    {
        if (AdLoaded != null)
        {
            AdLoaded();
        }
    }

    /// <summary>
    /// A null or empty zoneId retries every pending entry held by this manager. Otherwise only the
    /// entry for that zone is retried.
    /// </summary>
    protected static void HandleAdFailedToLoad(AdManager adManager, string zoneId = null)
    {
        foreach (PendingAd pendingAd in s_pendingAds)
        {
            if (pendingAd.adManager != adManager) continue;
            if (!string.IsNullOrEmpty(zoneId) && pendingAd.zoneId != zoneId) continue;
            CacheNextAdForZone(pendingAd);
        }
    }

    public static bool CanShowAd(string zoneId, AdType adType)
    {
        if (adType == AdType.ForcedInterstitial && !CanShowInterstitials()) return false;
        if (s_ignoredZones.Contains(zoneId)) return false;

        AdManager instance = GetPendingAdManager(zoneId, adType);
        // The pending manager gets first chance, then any manager in the queue.
        if (instance != null && instance.CanShowAdForZone(zoneId, adType)) return true;

        instance = s_queue.Find(i => { return i.CanShowAdForZone(zoneId, adType); });
        return instance != null;
    }

    public static bool CanShowInterstitials()
    {
        // Once the player has purchased, interstitials are always blocked.
        return !Singleton<StoreManager>.Instance.HasPurchased && Time.realtimeSinceStartup >= s_nextInterstitialTime;
    }

    public static void ShowAd(string zoneId, AdType adType, ShowAdFinishedDelegate callback)
    {
        // Fail if zone is on the ignore list, or for an interstitial the purchase check or the
        // delay blocks
        if (s_ignoredZones.Contains(zoneId) || (adType == AdType.ForcedInterstitial && !CanShowInterstitials()))
        {
            if (callback != null) callback(false);
            return;
        }

        // Try pending instance
        AdManager instance = GetPendingAdManager(zoneId, adType);
        if (instance != null)
        {
            if (TryShowAd(instance, zoneId, adType, callback))
            {
                return;
            }
        }

        // Start with the first item of the queue
        for (int i = 0; i < s_queue.Count; i++)
        {
            if (TryShowAd(s_queue[i], zoneId, adType, callback))
            {
                return;
            }
        }

        if (callback != null)
        {
            callback(false);
        }
    }

    /// <summary>
    /// All bookkeeping happens before DoShowAdForZone, because an adapter may call
    /// HandleShowAdFinished synchronously from inside it.
    /// </summary>
    static bool TryShowAd(AdManager instance, string zoneId, AdType adType, ShowAdFinishedDelegate callback)
    {
        if (instance.CanShowAdForZone(zoneId, adType))
        {
            // Start analytics
            AnalyticsManager.SendEvent("ad_start", "zone_id", zoneId, "ad_type", adType, "source", instance.name);

            // Automatically assume that the ad did not get shown after a set amount of time (for platforms that don't have a close timeout)
            s_adCallback = callback;
            s_adShowStartTime = Time.realtimeSinceStartup;
            s_isShowingAd = true;

            s_lastShowAdType = adType;
            s_lastShownZoneId = zoneId;
            s_lastShownInstance = instance;

            // Global cap
            s_nextInterstitialTime = Time.realtimeSinceStartup + s_interstitialRepeatDelay;

            // Cycle cap
            instance.m_cycleViews++;
            instance.m_sessionViews++;

            // Session cap
            if (instance.m_sessionCap >= 0 && instance.m_sessionViews >= instance.m_sessionCap)
            {
                // Removed for the rest of the session. Only SetConfig with a non-empty queue can
                // bring the manager back.
                s_queue.Remove(instance);
            }
            else if (s_cycle && instance.m_cycleViews >= instance.m_cycleCap)
            {
                // Move to the end to cycle
                s_queue.Remove(instance);
                // The cycle view count starts again, so the manager moves to the end once per cap.
                s_queue.Add(instance);
                instance.m_cycleViews = 0;
            }

            // Invalidate pending instance
            foreach (PendingAd pendingAd in s_pendingAds)
            {
                // Clears pending entries so the next CacheAd picks again from the front of the
                // queue.
                if (pendingAd.adManager == instance || (pendingAd.adType == adType && pendingAd.zoneId == zoneId))
                {
                    pendingAd.adManager = null;
                }
            }

            instance.DoShowAdForZone(zoneId, adType);
            return true;
        }
        return false;
    }

    static float s_adShowStartTime = 0f;
    static AdType s_lastShowAdType;
    static string s_lastShownZoneId;
    static AdManager s_lastShownInstance;
    static ShowAdFinishedDelegate s_adCallback;
    static ShowOfferFinishedDelegate s_offerCallback;

    /// <summary>
    /// Only the first finish for a show reaches the callback. Later events for the same ad find a
    /// null callback and are ignored.
    /// </summary>
    protected static void HandleShowAdFinished(bool shown)
    {
        float duration = Time.realtimeSinceStartup - s_adShowStartTime;
        s_isShowingAd = false;
        if (s_adCallback != null)
        {
            // If it's been a while since it was triggered just accept the failure
            if (!shown && duration > s_successGraceDuration)
            {
                shown = true;
            }

            // Finish analytics
            AnalyticsManager.SendEvent("ad_finish", "zone_id", s_lastShownZoneId, "ad_type", s_lastShowAdType, "source", s_lastShownInstance.name, "shown", shown, "duration", duration);

            // The callback is cleared before it is invoked, so a nested ShowAd started from the
            // callback keeps its own callback.
            ShowAdFinishedDelegate callback = s_adCallback;
            s_adCallback = null;
            callback(shown);
        }
        else
        {
            // Ignore, ad took too long to get triggered
            StaticLocalLog("Ignoring ad");
        }
    }

    protected virtual bool CacheAdForZone(string zoneId, AdType adType)
    {
        return true;
    }

    protected virtual bool CanShowAdForZone(string zoneId, AdType adType)
    {
        return false;
    }

    protected virtual void DoShowAdForZone(string zoneId, AdType adType) { }

    protected virtual void Awake()
    {
        s_instances.Add(this);
        s_queue.Add(this);
    }

    [System.Diagnostics.Conditional("LOCAL_DEBUG")]
    protected void LocalLog(string format, params object[] args)
    {
    }

    protected void LogWarning(string message, string context)
    {
        Debug.LogWarning(string.Format("{0} ({1}.{2})", message, Id, context));
    }

    [System.Diagnostics.Conditional("LOCAL_DEBUG")]
    protected static void StaticLocalLog(string format, params object[] args)
    {
    }
}
