// Stand-in for the AppLovin ad SDK. It reports to the listener object named by
// SetUnityAdListener, through SendMessage("onAppLovinEventReceived", "EVENT|..."), on the next
// frame: a loaded rewarded ad, then for a show the display, the approved reward and the close.
using UnityEngine;

public static class AppLovin
{
	public static string sdkKey;
	public static bool isInitialized;

	private static string s_listenerName;
	private static bool s_rewardedReady;
	private static bool s_rewardedLoading;

	public static void SetSdkKey(string key)
	{
		sdkKey = key;
	}

	public static void InitializeSdk()
	{
		isInitialized = true;
	}

	/// <summary>
	/// Names the game object that receives the SDK's events.
	/// </summary>
	public static void SetUnityAdListener(string gameObjectName)
	{
		s_listenerName = gameObjectName;
	}

	public static void LoadRewardedInterstitial()
	{
		if (s_rewardedReady || s_rewardedLoading)
		{
			return;
		}
		s_rewardedLoading = true;
		AdSdkCallbacks.Post(() =>
		{
			s_rewardedLoading = false;
			s_rewardedReady = true;
			Send("LOADEDREWARDED");
		});
	}

	public static bool IsIncentInterstitialReady()
	{
		return s_rewardedReady;
	}

	public static void ShowRewardedInterstitial()
	{
		if (!s_rewardedReady)
		{
			return;
		}
		s_rewardedReady = false;
		AdSdkCallbacks.Post(() =>
		{
			Send("DISPLAYEDREWARDED");
			Send("REWARDAPPROVED");
			Send("HIDDENREWARDED");
		});
	}

	private static void Send(string eventData)
	{
		GameObject listener = string.IsNullOrEmpty(s_listenerName) ? null : GameObject.Find(s_listenerName);
		if (listener)
		{
			listener.SendMessage("onAppLovinEventReceived", eventData, SendMessageOptions.DontRequireReceiver);
		}
	}
}
