// Stand-in for the NativeX ad SDK (NativeX.UnityPlugin). A fetched ad is ready on the next frame;
// a shown ad is dismissed on the next frame, as watched through to the end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NativeX.UnityPlugin
{
	/// <summary>
	/// App settings for Android.
	/// </summary>
	public class NativeXAndroid
	{
		public string appId;
		public string publisherUserId;

		public NativeXAndroid(string appId, string publisherUserId)
		{
			this.appId = appId;
			this.publisherUserId = publisherUserId;
		}
	}

	/// <summary>
	/// App settings for iOS.
	/// </summary>
	public class NativeXiOS
	{
		public string appId;
		public string publisherUserId;

		public NativeXiOS(string appId, string publisherUserId)
		{
			this.appId = appId;
			this.publisherUserId = publisherUserId;
		}
	}

	public class NativeXReward
	{
		public string RewardId;
		public double Amount;
	}

	/// <summary>
	/// Rewards granted by the ad network, with their receipts in the same order.
	/// </summary>
	public class NativeXRewardData : IEnumerable<NativeXReward>
	{
		public List<NativeXReward> Rewards = new List<NativeXReward>();
		public List<string> Receipts = new List<string>();

		public IEnumerator<NativeXReward> GetEnumerator()
		{
			return Rewards.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public static class NativeXPlugin
	{
		public static event Action SDKInitialized;
		public static event Action SDKFailedToInitialize;
		public static event Action<string> UserRedirected;
		public static event Action<string> AdFetched;
		public static event Action<string> AdFetchFailed;
		public static event Action<string> AdConverted;
		public static event Action<string, bool> AdDismissed;
		public static event Action<string> AdFailedToShow;
		public static event Action<NativeXRewardData> RewardAvailable;

		private static readonly HashSet<string> s_fetched = new HashSet<string>();
		private static bool s_isInitialized;

		public static void Initialize(NativeXAndroid android, NativeXiOS iOS)
		{
			s_isInitialized = true;
			AdSdkCallbacks.Post(() => { if (SDKInitialized != null) SDKInitialized(); });
		}

		public static void FetchAd(string placement)
		{
			AdSdkCallbacks.Post(() =>
			{
				s_fetched.Add(placement);
				if (AdFetched != null) AdFetched(placement);
			});
		}

		public static bool IsAdFetched(string placement)
		{
			return s_fetched.Contains(placement);
		}

		/// <summary>
		/// Shows a fetched ad; false when there is none or the SDK is not initialized.
		/// </summary>
		public static bool ShowAd(string placement)
		{
			if (!s_isInitialized || !s_fetched.Remove(placement))
			{
				return false;
			}
			AdSdkCallbacks.Post(() => { if (AdDismissed != null) AdDismissed(placement, false); });
			return true;
		}
	}
}
