// Stand-in for the ColorTV ad SDK (ColorTvPlugin). A loaded ad is ready on the next frame; a
// shown ad closes on the next frame, watched.
using System;
using System.Collections.Generic;

namespace ColorTvPlugin
{
	public class ColorTvError
	{
		public string PlacementId;
		public string ErrorMessage;
	}

	public class ColorTvCurrency
	{
		public string Type;
		public int Amount;
		public string PlacementId;
	}

	/// <summary>
	/// The SDK's events.
	/// </summary>
	public static class ColorTvCallbacks
	{
		public static event Action<string> AdLoaded;
		public static event Action<string, bool> AdClosed;
		public static event Action<ColorTvError> AdError;
		public static event Action<string> AdExpired;
		public static event Action<ColorTvCurrency> CurrencyEarned;

		internal static void OnAdLoaded(string placementId)
		{
			if (AdLoaded != null) AdLoaded(placementId);
		}

		internal static void OnAdClosed(string placementId, bool watched)
		{
			if (AdClosed != null) AdClosed(placementId, watched);
		}

		internal static void OnAdError(ColorTvError error)
		{
			if (AdError != null) AdError(error);
		}
	}

	public static class ColorTv
	{
		public static string appId;
		public static bool recordAudioEnabled = true;

		private static readonly HashSet<string> s_loaded = new HashSet<string>();

		public static void Init(string appId)
		{
			ColorTv.appId = appId;
		}

		public static void SetRecordAudioEnabled(bool enabled)
		{
			recordAudioEnabled = enabled;
		}

		public static void LoadAd(string placementId)
		{
			AdSdkCallbacks.Post(() =>
			{
				s_loaded.Add(placementId);
				ColorTvCallbacks.OnAdLoaded(placementId);
			});
		}

		/// <summary>
		/// Shows a loaded ad; without one the SDK reports an error for the placement.
		/// </summary>
		public static void ShowAd(string placementId)
		{
			if (s_loaded.Remove(placementId))
			{
				AdSdkCallbacks.Post(() => ColorTvCallbacks.OnAdClosed(placementId, true));
			}
			else
			{
				AdSdkCallbacks.Post(() => ColorTvCallbacks.OnAdError(new ColorTvError { PlacementId = placementId, ErrorMessage = "No ad loaded" }));
			}
		}
	}
}
