// Stand-in for Prime31 Google Cloud Messaging (Android push notifications). There is no push
// service, so it keeps what the game asks for; results would arrive through the manager's events.
using System;
using System.Collections.Generic;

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

		public static void register(string gcmSenderId)
		{
			registrations.Add(gcmSenderId);
		}

		public static void checkForNotifications()
		{
			notificationChecks++;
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
	}
}
