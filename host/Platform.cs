// The start's platform part, as the Android platform's prefab holds it: the store with the game's
// page, Unity Analytics, Android notifications with push registration, and every ad network with
// its app id and the zones the game asks for; the ads config and the collections' promotions the
// stand-in server serves; the bundles and the test prefab of the bundle test panel. It prints what
// the device's stand-ins are asked: analytics events, notifications scheduled, the push
// registration, URLs opened, and the bundle panel's buttons and the bundles as they change.
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// The ads config the stand-in server serves: the networks in the order they are tried, each
	/// going to the end of the queue after a view; interstitials from 60 s after the config, then
	/// 60 s apart.
	/// </summary>
	public const string AdsConfig = "{\"queue\":[\"ua\",\"nx\",\"al\",\"mn\",\"co\",\"ac\",\"cb\",\"ss\"],\"interstitial_initial_delay\":60,\"interstitial_repeat_delay\":60}";

	/// <summary>
	/// The zones the game asks for gift ads (video or playable), its restart interstitial and its
	/// offer wall.
	/// </summary>
	static readonly string[] s_giftZones = { "title_gift", "second_chance", "game_over", "cabin" };
	const string InterstitialZone = "interstitial_restart";
	const string OfferZone = "offer_shop";

	static partial void ConfigurePlatform(GameManager manager)
	{
		GameObject platform = manager.platformManagerPrefab.gameObject;
		Child(platform, "StoreManager").AddComponent<StoreManager_None>().storeUrl = "https://play.google.com/store/apps/details?id=" + Application.identifier;
		Child(platform, "AnalyticsManager").AddComponent<AnalyticsManager_Unity>();
		Child(platform, "NotificationManager").AddComponent<NotificationManager_Android>().projectNumber = "123456789012";

		// Each network with the zones of the ad types it serves.
		string[] allZones = s_giftZones.Concat(new[] { InterstitialZone, OfferZone }).ToArray();
		AdManager_UnityAds unityAds = Ad<AdManager_UnityAds>(platform);
		unityAds.googlePlayAppId = "1000001";
		unityAds.zones = s_giftZones.Concat(new[] { InterstitialZone }).Select(zone => new AdManager_UnityAds.ZoneConfig { zoneName = zone, apiZoneId = "ua_" + zone }).ToArray();
		AdManager_NativeX nativeX = Ad<AdManager_NativeX>(platform);
		nativeX.googlePlay = new AdManager_NativeX.AppConfig { appId = "20001", zones = allZones.Select(zone => new AdManager_NativeX.ZoneConfig { zoneName = zone, apiZoneId = "nx_" + zone }).ToArray() };
		nativeX.nativeXHandlerPrefab = Engine.CreatePrefab("NativeXEventHandler");
		Ad<AdManager_AppLovin>(platform).key = "applovin-sdk-key";
		Ad<AdManager_MNectar>(platform).googlePlay = new AdManager_MNectar.AppConfig { zones = s_giftZones.Select(zone => new AdManager_MNectar.ZoneConfig { zoneId = zone, adUnitId = "mn_" + zone }).ToArray() };
		AdManager_ColorTV colorTv = Ad<AdManager_ColorTV>(platform);
		colorTv.googlePlay = new AdManager_ColorTV.AppConfig { appId = "colortv-app" };
		colorTv.zones = allZones.Select(zone => new AdManager_ColorTV.ZoneConfig { zoneId = zone, placementId = "co_" + zone }).ToArray();
		Ad<AdManager_AdColony>(platform).googlePlay = new AdManager_AdColony.AppConfig { appId = "adcolony-app", zones = s_giftZones.Select(zone => new AdManager_AdColony.ZoneConfig { zoneName = zone, apiZoneId = "ac_" + zone }).ToArray() };
		Ad<AdManager_Chartboost>(platform).googlePlay = new AdManager_Chartboost.ChartboostApp { id = "chartboost-app", signature = "chartboost-signature" };
		Ad<AdManager_Supersonic>(platform).googlePlay = new AdManager_Supersonic.AppConfig { appKey = "supersonic-app" };
		Fill(platform);
		if (s_standIn != null)
		{
			// The server's side: the ads config, and each collection's promotion turned on.
			s_standIn.Service<StandIn.OnlineService>().SetAdsConfig(AdsConfig);
			foreach (Item item in ManagerPrefab<ItemManager>(manager).itemSets.SelectMany(set => set.items))
				if (item is Item_Collection && !string.IsNullOrEmpty(item.discount.onlineFlag))
					s_standIn.Service<StandIn.OnlineService>().SetConfigFlag(item.discount.onlineFlag, true);
		}

		// The bundle test panel, the game's bundles and the test prefab it loads.
		BundleTestPrefab testPrefab = Engine.CreatePrefab("test_prefab").AddComponent<BundleTestPrefab>();
		testPrefab.spawnParams = ScriptableObject.CreateInstance<SpawnParams>();
		testPrefab.spawnParams.prefabs.Add(Engine.CreatePrefab("test_object"));
		Engine.AddResource("Common/Prefabs/test_prefab", testPrefab.gameObject);
		ManagerPrefab<BundleManager>(manager).bundles = new[] { "common", "hub" }.Select(name =>
		{
			Bundle bundle = ScriptableObject.CreateInstance<Bundle>();
			bundle.name = name;
			bundle.assetPaths = name == "common" ? new[] { "Common/Prefabs/test_prefab" } : new string[0];
			return bundle;
		}).ToArray();
		new GameObject("BundleTestManager").AddComponent<BundleTestManager>();
		new GameObject("PlatformLog").AddComponent<PlatformLog>();
	}

	static T Ad<T>(GameObject platform) where T : AdManager
	{
		return Child(platform, typeof(T).Name).AddComponent<T>();
	}

	/// <summary>
	/// Prints what the device's stand-ins were asked since the last frame, and the push
	/// registration id once the stand-in server has it.
	/// </summary>
	class PlatformLog : MonoBehaviour
	{
		int m_events;
		int m_urls;
		string m_panel = string.Empty;
		string m_bundles = string.Empty;
		readonly HashSet<int> m_notifications = new HashSet<int>();
		string m_registrationId;

		void Awake()
		{
			m_events = UnityEngine.Analytics.Analytics.customEvents.Count;
			m_urls = Engine.OpenedUrls.Count;
			m_notifications.UnionWith(EtceteraAndroid.scheduledNotifications.Keys);
			GoogleCloudMessagingManager.registrationSucceededEvent += OnRegistered;
		}

		void OnDestroy()
		{
			GoogleCloudMessagingManager.registrationSucceededEvent -= OnRegistered;
		}

		void OnRegistered(string registrationId)
		{
			System.Console.WriteLine("push registration " + registrationId);
			m_registrationId = registrationId;
		}

		void LateUpdate()
		{
			List<UnityEngine.Analytics.Analytics.CustomEventRecord> events = UnityEngine.Analytics.Analytics.customEvents;
			for (; m_events < events.Count; m_events++)
				System.Console.WriteLine("analytics " + events[m_events].name + string.Concat(events[m_events].data.Select(p => " " + p.Key + "=" + p.Value)));
			for (; m_urls < Engine.OpenedUrls.Count; m_urls++)
				System.Console.WriteLine("url " + Engine.OpenedUrls[m_urls]);
			foreach (KeyValuePair<int, AndroidNotificationConfiguration> notification in EtceteraAndroid.scheduledNotifications.Where(n => m_notifications.Add(n.Key)))
				System.Console.WriteLine("notification " + notification.Key + " in " + notification.Value.secondsFromNow + " s: " + notification.Value.title + " " + notification.Value.extraData);
			string panel = string.Join(" | ", Engine.Buttons);
			if (panel != m_panel)
				System.Console.WriteLine("bundle panel: " + (m_panel = panel));
			string bundles = BundleManager.Instance ? string.Join(", ", BundleManager.Instance.bundles.Select(b => BundleManager.Instance.FindBundle(b))
				.Select(b => b.Bundle.name + (b.IsReferenced ? " referenced" : " released") + (b.IsLoaded ? " loaded" : ""))) : string.Empty;
			if (bundles != m_bundles)
				System.Console.WriteLine("bundles: " + (m_bundles = bundles));
			if (m_registrationId != null && s_standIn != null)
			{
				StandIn.OnlineService online = s_standIn.Service<StandIn.OnlineService>();
				string player = online.PlayerIds.FirstOrDefault(id => (string)online.GetDevice(id)["gcm_id"] == m_registrationId);
				if (player != null)
				{
					System.Console.WriteLine("server: player " + player + " has gcm_id " + m_registrationId);
					m_registrationId = null;
				}
			}
		}
	}
}
