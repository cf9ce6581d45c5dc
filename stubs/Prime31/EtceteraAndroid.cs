// Stand-in for Prime31 Etcetera (Android native services): local notifications and the share
// sheet. There is no device, so it keeps what the game asks for (a share is also logged).
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>
	/// A local notification to show secondsFromNow seconds after scheduling.
	/// </summary>
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
		public string smallIcon;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}

	public static class EtceteraAndroid
	{
		/// <summary>
		/// A share the game asked for.
		/// </summary>
		public class Share
		{
			public string text;
			public string subject;
			public string chooserTitle;
			public string imagePath;
		}

		/// <summary>
		/// Notifications waiting to be shown, by id.
		/// </summary>
		public static readonly Dictionary<int, AndroidNotificationConfiguration> scheduledNotifications = new Dictionary<int, AndroidNotificationConfiguration>();

		public static readonly List<Share> shares = new List<Share>();

		private static int s_nextId = 1;

		/// <summary>
		/// Schedules the notification; returns its id for cancelNotification.
		/// </summary>
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			int id = s_nextId++;
			scheduledNotifications[id] = config;
			return id;
		}

		public static void cancelNotification(int notificationId)
		{
			scheduledNotifications.Remove(notificationId);
		}

		public static void cancelAllNotifications()
		{
			scheduledNotifications.Clear();
		}

		public static void shareWithNativeShareIntent(string text, string subject, string chooserTitle, string imagePath)
		{
			shares.Add(new Share { text = text, subject = subject, chooserTitle = chooserTitle, imagePath = imagePath });
			UnityEngine.Debug.Log("share " + imagePath + ": " + text);
		}
	}
}
