/*
 * Both event overloads are empty, so any event sent through this manager is dropped.
 */
using UnityEngine;

/// <summary>
/// Apsalar analytics manager.
/// </summary>
public class AnalyticsManager_Apsalar : AnalyticsManager
{
	protected override void DoSendEvent(string eventName) {
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams) {
	}
}
