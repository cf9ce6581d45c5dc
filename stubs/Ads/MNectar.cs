// Stand-in for the MNectar ad SDK. A requested rewardable ad is ready on the next frame; a shown
// one is dismissed on the next frame and then, as on Android, rewards the user.
using System;
using System.Collections.Generic;

public static class MNectar
{
	private static readonly HashSet<string> s_ready = new HashSet<string>();

	public static void requestRewardable(string adUnitId)
	{
		AdSdkCallbacks.Post(() =>
		{
			s_ready.Add(adUnitId);
			MNectarManager.OnRewardableLoaded(adUnitId);
		});
	}

	public static bool isRewardableReady(string adUnitId)
	{
		return s_ready.Contains(adUnitId);
	}

	public static void showRewardable(string adUnitId)
	{
		if (!s_ready.Remove(adUnitId))
		{
			return;
		}
		AdSdkCallbacks.Post(() =>
		{
			MNectarManager.OnRewardableDidDismiss(adUnitId);
			MNectarManager.OnRewardableShouldRewardUser(adUnitId, "", "");
		});
	}
}

/// <summary>
/// The SDK's events.
/// </summary>
public static class MNectarManager
{
	public static event Action<string> onRewardableLoadedEvent;
	public static event Action<string> onRewardableFailedEvent;
	public static event Action<string> onRewardableDidDismissEvent;
	public static event Action<string, string, string> onRewardableShouldRewardUserEvent;

	internal static void OnRewardableLoaded(string adUnitId)
	{
		if (onRewardableLoadedEvent != null) onRewardableLoadedEvent(adUnitId);
	}

	internal static void OnRewardableDidDismiss(string adUnitId)
	{
		if (onRewardableDidDismissEvent != null) onRewardableDidDismissEvent(adUnitId);
	}

	internal static void OnRewardableShouldRewardUser(string adUnitId, string rewardType, string rewardAmount)
	{
		if (onRewardableShouldRewardUserEvent != null) onRewardableShouldRewardUserEvent(adUnitId, rewardType, rewardAmount);
	}
}
