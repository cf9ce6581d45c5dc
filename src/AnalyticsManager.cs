using UnityEngine;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    protected virtual bool RequiresBucketing { get { return true; } }

    public static void SendEvent(string eventName)
    {
        if (Instance) Instance.DoSendEvent(eventName);
    }

    public static void SendEvent(string eventName, params object[] keyValueParams)
    {
        if (Instance) Instance.DoSendEvent(eventName, keyValueParams);
    }

    public static void SendTransaction(string productId, string cost, string currency, string receipt = null, string signature = null)
    {
        if (Instance) Instance.DoSendTransaction(productId, cost, currency, receipt, signature);
    }

    /// <summary>
    /// Groups values into buckets. For example, value 137 with size 50 gives "100". A value of 0 or
    /// below gives "none", and a value of 30 gives "&lt;50".
    /// </summary>
    public static string GetBucketValue(float value, int bucketSize)
    {
        // Without an instance, or when bucketing is off, the raw value is returned unbucketed.
        if (!Instance || !Instance.RequiresBucketing) return value.ToString();

        if (value <= float.Epsilon) return "none";

        if (value < bucketSize) return "<" + bucketSize;

        return (Mathf.FloorToInt(value / bucketSize) * bucketSize).ToString();
    }

    protected virtual void DoSendEvent(string eventName)
    {
        // None does nothing
    }

    protected virtual void DoSendEvent(string eventName, params object[] keyValueParams)
    {
        // None does nothing
    }

    protected virtual void DoSendTransaction(string productId, string cost, string currency, string receipt, string signature)
    {
        DoSendEvent("transaction", "id", productId, "cost", cost, "currency", currency);
    }

    void Start()
    {
        DoSendEvent("app_start", "build", AppInfo.Build);
    }
}
