/*
 * Forwards events and purchase transactions to Unity Analytics. It turns alternating key and value
 * arguments into a dictionary of strings and parses the cost text into a decimal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager_Unity : AnalyticsManager
{
	protected override bool RequiresBucketing {
		get { return false; }
	}
	
	protected override void DoSendEvent(string eventName) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		Analytics.CustomEvent(eventName, parameters);
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams) {
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		// Pairs at (i, i+1) become a key and a stringified value. A repeated key keeps the last
		// value, and an odd trailing argument is ignored.
		for (int i = 0; i < keyValueParams.Length - 1; i += 2) {
			parameters [keyValueParams [i].ToString ()] = keyValueParams [i + 1].ToString ();
		}

		AnalyticsResult result = Analytics.CustomEvent (eventName, parameters);
		if (result != AnalyticsResult.Ok) {
		}
	}

	protected override void DoSendTransaction(string productId, string cost, string currency, string receipt, string signature)
	{
		base.DoSendTransaction(productId, cost, currency, receipt, signature);

		// If cost fails to parse, TryParse leaves value at zero and the transaction is still
		// reported.
		decimal value = new decimal(0);
		decimal.TryParse(cost, out value);
		Analytics.Transaction(productId, value, currency, receipt, signature);
	}
}
