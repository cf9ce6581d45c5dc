// Stand-in for Unity Ads (UnityEngine.Advertisements). Once initialized every placement has an
// ad ready; a shown ad finishes on the next frame, watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Finished
	}

	/// <summary>
	/// Options of one Show; resultCallback receives how it ended.
	/// </summary>
	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static string gameId;

		private static bool s_isShowing;

		public static bool isSupported
		{
			get { return true; }
		}


		public static void Initialize(string appId)
		{
			gameId = appId;
		}

		/// <summary>
		/// True once initialized, unless an ad is on screen.
		/// </summary>
		public static bool IsReady(string placementId)
		{
			return gameId != null && !s_isShowing;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			bool ready = IsReady(placementId);
			s_isShowing = ready;
			AdSdkCallbacks.Post(() =>
			{
				s_isShowing = false;
				if (showOptions != null && showOptions.resultCallback != null)
				{
					showOptions.resultCallback(ready ? ShowResult.Finished : ShowResult.Failed);
				}
			});
		}
	}
}
