/*
 * Discards every event, since both DoSendEvent overloads have empty bodies and return at once.
 */
using UnityEngine;

/// <summary>
/// Analytics manager stub.
/// </summary>
public class AnalyticsManager_None : AnalyticsManager
{
	protected override void DoSendEvent(string eventName) {
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams) {
	}
}
