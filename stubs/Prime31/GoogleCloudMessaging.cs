// Stand-in for Prime31 Google Cloud Messaging (Android push notifications). There is no push
// service: a registration answers on the next frame with this device's registration id (or fails
// without a sender id), and the notification the user opened the app from (launchNotification,
// taken from the NOTIFICATION environment variable) reaches the game once, on the frame after it
// checks for notifications, as the push service's events would.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
	public static class GoogleCloudMessaging
	{
		/// <summary>
		/// Sender ids the game registered with, in order.
		/// </summary>
		public static readonly List<string> registrations = new List<string>();

		/// <summary>
		/// How often the game looked for notifications that arrived while it was closed.
		/// </summary>
		public static int notificationChecks;

		/// <summary>
		/// The data of the notification the app was opened from, as a JSON object (e.g.
		/// {"url":"news://"}); null: the app was not opened from one.
		/// </summary>
		public static string launchNotification = Environment.GetEnvironmentVariable("NOTIFICATION");

		public static void register(string gcmSenderId)
		{
			registrations.Add(gcmSenderId);
			string registrationId = "gcm-" + gcmSenderId + "-" + UnityEngine.SystemInfo.deviceUniqueIdentifier;
			AdSdkCallbacks.Post(() => GoogleCloudMessagingManager.OnRegistration(string.IsNullOrEmpty(gcmSenderId) ? null : registrationId));
		}

		public static void checkForNotifications()
		{
			notificationChecks++;
			if (string.IsNullOrEmpty(launchNotification))
			{
				return;
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (JsonProperty property in JsonDocument.Parse(launchNotification).RootElement.EnumerateObject())
			{
				data[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
			}
			launchNotification = null;
			AdSdkCallbacks.Post(() => GoogleCloudMessagingManager.OnNotificationReceived(data));
		}
	}

	/// <summary>
	/// The events of the push service.
	/// </summary>
	public static class GoogleCloudMessagingManager
	{
		public static event Action<Dictionary<string, object>> notificationReceivedEvent;
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;
		public static event Action unregistrationSucceededEvent;
		public static event Action<string> unregistrationFailedEvent;

		/// <summary>
		/// A registration's answer: its id, or null when it failed.
		/// </summary>
		internal static void OnRegistration(string registrationId)
		{
			if (registrationId != null && registrationSucceededEvent != null) registrationSucceededEvent(registrationId);
			if (registrationId == null && registrationFailedEvent != null) registrationFailedEvent("INVALID_SENDER");
		}

		internal static void OnNotificationReceived(Dictionary<string, object> data)
		{
			if (notificationReceivedEvent != null) notificationReceivedEvent(data);
		}
	}
}
