/*
 * Turns test analytics events into readable text when printLogs is on, pairing the alternating key
 * and value arguments.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Analytics manager (Test version, sends events via Unity.)
/// </summary>
public class AnalyticsManager_Test : AnalyticsManager
{
	public bool printLogs = true;

	protected override void DoSendEvent(string eventName) {
		if (printLogs) {
		}
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams) {
		if (printLogs) {
			StringBuilder builder = new StringBuilder("Analytics event: " + eventName);
			// Stepping by two up to Length - 1 drops an unpaired trailing key, so five arguments
			// give two pairs.
			for (int i = 0; i < keyValueParams.Length - 1; i += 2) {
				builder.AppendFormat(", {0} = {1}", keyValueParams[i], keyValueParams[i + 1]);
			}
		}
	}
}
