using UnityEngine;

public class AdManager_AppLovin : AdManager
{
    public string key;
    public string[] ignoredZoneIds;
    public override string Id { get { return "al"; } }

    bool m_isSupported;

    /// <summary>
    /// Only Playable zones are served. A single shared rewarded ad is loaded, whatever the zone.
    /// </summary>
    protected override bool CacheAdForZone(string zoneId, AdType adType)
    {
        if (m_isSupported && adType == AdType.Playable && !ListUtils.Contains(ignoredZoneIds, zoneId))
        {
            AppLovin.LoadRewardedInterstitial();
            return true;
        }
        return false;
    }

    protected override bool CanShowAdForZone(string zoneId, AdType adType)
    {
        if (m_isSupported && adType == AdType.Playable && !ListUtils.Contains(ignoredZoneIds, zoneId))
        {
            // Calling load on every check that finds no ad keeps a request in flight.
            if (AppLovin.IsIncentInterstitialReady()) return true;

            // Remind ad manager we should have an ad
            AppLovin.LoadRewardedInterstitial();
        }
        return false;
    }

    protected override void DoShowAdForZone(string zoneId, AdType adType)
    {
        // Checked again because the ad may have expired since CanShowAdForZone returned true.
        if (AppLovin.IsIncentInterstitialReady())
        {
            AppLovin.ShowRewardedInterstitial();
        }
        else
        {
            HandleShowAdFinished(false);
        }
    }

    /// <summary>
    /// This is the main callback method. All ad related events appear here.
    /// </summary>
    public void onAppLovinEventReceived(string data)
    {
        string[] delimit = { "|" };
        // Events arrive as pipe-separated text, and the first field is the event name.
        string[] myArray = data.Split(delimit, System.StringSplitOptions.None);

        if (myArray.Length > 0)
        {
            string eventType = myArray[0];

            switch (eventType)
            {
                case "LOADEDINTER":
                {
                    break;
                }

                case "LOADEDREWARDED":
                {
                    HandleAdLoaded();
                    break;
                }

                case "LOADINTERFAILED":
                {
                    break;
                }

                case "LOADFAILED":
                {
                    break;
                }

                case "LOADREWARDEDFAILED":
                {
                    HandleAdFailedToLoad(this);
                    break;
                }

                case "DISPLAYEDINTER":
                {
                    break;
                }
                case "DISPLAYEDREWARDED":
                {
                    break;
                }

                case "CLICKED":
                {
                    break;
                }

                case "HIDDENINTER":
                {
                    // An interstitial closing always counts as not shown; a rewarded close counts
                    // as shown.
                    HandleShowAdFinished(false);
                    break;
                }

                case "HIDDENREWARDED":
                {
                    HandleShowAdFinished(true);
                    break;
                }

                case "VIDEOBEGAN":
                {
                    break;
                }

                case "VIDEOSTOPPED":
                {
                    break;
                }

                case "REWARDAPPROVED":
                {
                    // Reward and hide events can both fire for one ad. HandleShowAdFinished
                    // honours only the first, so the earlier event decides the result.
                    HandleShowAdFinished(true);
                    break;
                }

                case "REWARDREJECTED":
                {
                    HandleShowAdFinished(false);
                    break;
                }

                case "REWARDTIMEOUT":
                {
                    HandleShowAdFinished(false);
                    break;
                }

                case "USERCLOSEDEARLY":
                {
                    HandleShowAdFinished(false);
                    break;
                }

                case "REWARDINFOAPPROVED":
                {
                    break;
                }

                default:
                    break;
            }
        }
    }

    void Start()
    {
        // AppLovin is disabled on Android TV, the opposite of ColorTV.
        m_isSupported = !PlatformUtils.IsAndroidTV();
        if (!m_isSupported) return;

        AppLovin.SetUnityAdListener(name);
        AppLovin.SetSdkKey(key);
        AppLovin.InitializeSdk();
    }
}
