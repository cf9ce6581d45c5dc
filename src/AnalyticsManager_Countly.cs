/// <summary>
/// Countly analytics manager.
/// </summary>
public class AnalyticsManager_Countly : AnalyticsManager_None
{
	/// <summary>
	/// Only settings are declared here; sending is inherited unchanged from AnalyticsManager_None,
	/// whose overloads do nothing.
	/// </summary>
	public string appKey;
	public string appHost = "https://cloud.count.ly";

	public float updateInterval = 60.0f;
	public int eventSendThreshold = 10;
	public int queueLimit = 1024;
	public bool queueUsesStorage = true;
}
