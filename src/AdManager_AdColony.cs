using UnityEngine;

public class AdManager_AdColony : AdManager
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
	public AppConfig amazon;
	public AppConfig undefined;

	public override string Id { get { return "ac"; } }

	/// <summary>
	/// Always returns the Google Play config whatever the platform.
	/// </summary>
	AppConfig CurrentAppConfig
	{
		get { return googlePlay; }
	}

	ZoneConfig GetZoneConfig(string zoneName)
	{
		foreach (ZoneConfig config in CurrentAppConfig.zones)
		{
			if (zoneName == config.zoneName)
			{
				return config;
			}
		}
		return null;
	}

    /// <summary>
    /// Returning false means this adapter is never chosen to show an ad, so its DoShowAdForZone
    /// only runs if it is called directly.
    /// </summary>
    protected override bool CanShowAdForZone(string zoneId, AdType adType)
    {
        return false;
    }

	protected override void DoShowAdForZone(string zoneId, AdType adType)
	{
		// Since shown is always false, every call reports failure at once.
		bool shown = false;

		if (!shown)
		{
			HandleShowAdFinished(false);
		}
	}

	void OnVideoFinished(bool wasShown)
	{
		HandleShowAdFinished(wasShown);
	}

	protected override void Awake()
    {
        base.Awake();
    }
}
