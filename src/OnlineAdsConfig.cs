using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Server settings for the ad networks, handed to AdManager.SetConfig. A missing value takes the
/// default AdManager starts with.
/// </summary>
public class OnlineAdsConfig
{
	/// <summary>
	/// View caps of one ad network: it moves to the end of the queue after cycleCap views and
	/// leaves it after sessionCap views (negative: never).
	/// </summary>
	public class ManagerConfig
	{
		public int cycleCap;
		public int sessionCap;
	}

	/// <summary>
	/// AdManager ids in the order they are tried; empty keeps the current order.
	/// </summary>
	public List<string> Queue { get; private set; }
	public Dictionary<string, ManagerConfig> ManagerConfigDict { get; private set; }
	public bool Cycle { get; private set; }
	public List<string> IgnoredZones { get; private set; }
	public float SuccessGraceDuration { get; private set; }
	public float InterstitialInitialDelay { get; private set; }
	public float InterstitialRepeatDelay { get; private set; }

	public OnlineAdsConfig(Hashtable hashtable)
	{
		Queue = new List<string>();
		foreach (object managerId in HashtableUtils.GetArrayList(hashtable, "queue") ?? new ArrayList())
			Queue.Add(managerId.ToString());

		ManagerConfigDict = new Dictionary<string, ManagerConfig>();
		Hashtable managers = HashtableUtils.GetHashtable(hashtable, "managers") ?? new Hashtable();
		foreach (DictionaryEntry entry in managers)
		{
			Hashtable managerHashtable = (Hashtable)entry.Value;
			ManagerConfigDict[entry.Key.ToString()] = new ManagerConfig()
			{
				cycleCap = HashtableUtils.GetInt(managerHashtable, "cycle_cap", 1),
				sessionCap = HashtableUtils.GetInt(managerHashtable, "session_cap", -1),
			};
		}

		Cycle = HashtableUtils.GetBool(hashtable, "cycle", true);

		IgnoredZones = new List<string>();
		foreach (object zoneId in HashtableUtils.GetArrayList(hashtable, "ignored_zones") ?? new ArrayList())
			IgnoredZones.Add(zoneId.ToString());

		SuccessGraceDuration = HashtableUtils.GetFloat(hashtable, "success_grace_duration", 30f);
		InterstitialInitialDelay = HashtableUtils.GetFloat(hashtable, "interstitial_initial_delay", 0f);
		InterstitialRepeatDelay = HashtableUtils.GetFloat(hashtable, "interstitial_repeat_delay", 0f);
	}
}
