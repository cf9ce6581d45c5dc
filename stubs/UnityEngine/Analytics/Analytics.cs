// Stand-in for Unity Analytics (UnityEngine.Analytics). There is no collector, so it keeps the
// events and transactions it is given.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		public class CustomEventRecord
		{
			public string name;
			public Dictionary<string, object> data;
		}

		public class TransactionRecord
		{
			public string productId;
			public decimal amount;
			public string currency;
			public string receipt;
			public string signature;
		}

		public static readonly List<CustomEventRecord> customEvents = new List<CustomEventRecord>();
		public static readonly List<TransactionRecord> transactions = new List<TransactionRecord>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			customEvents.Add(new CustomEventRecord { name = customEventName, data = new Dictionary<string, object>(eventData) });
			// Always Ok here. Unity's Analytics can also return failures such as NotInitialized or
			// TooManyRequests.
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			transactions.Add(new TransactionRecord { productId = productId, amount = amount, currency = currency, receipt = receiptPurchaseData, signature = signature });
			return AnalyticsResult.Ok;
		}
	}
}
