using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the platform notification managers; the static members go to the instance in the
/// scene. Local notifications are scheduled under a key, so a later call can clear them. A
/// notification that reaches the game hands its data to ProcessExtraData, and a deep link in it
/// ("url") waits in a queue until the game opens it (CanOpenDeepLink, OpenNextDeepLink).
///
/// Without a platform override the notifications are kept by this class: one that has come due
/// is taken as received when the game checks for notifications (on resume).
/// </summary>
public class NotificationManager : MonoBehaviour
{
	private class LocalNotification
	{
		public string key;
		public DateTime fireTime;
		public string title;
		public string subtitle;
		public string icon;
		public Hashtable data;
	}

	private static NotificationManager s_instance;
	private static Queue<DeepLink> s_deepLinks = new Queue<DeepLink>();

	private List<LocalNotification> m_localNotifications = new List<LocalNotification>();

	//--------------------------------------------------------------------------------
	// Static access
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Schedules a notification secondsFromNow; data travels with it and comes back to
	/// ProcessExtraData when it is opened.
	/// </summary>
	public static void ScheduleLocalNotification(string key, long secondsFromNow, string title, string subtitle, string icon, Hashtable data)
	{
		if (s_instance)
			s_instance.DoScheduleLocalNotification(key, secondsFromNow, title, subtitle, icon, data);
	}

	public static void ClearLocalNotification(string key)
	{
		if (s_instance)
			s_instance.DoClearLocalNotification(key);
	}

	/// <summary>
	/// Adds what the server needs to reach this device with notifications.
	/// </summary>
	public static void AppendDeviceData(Hashtable data)
	{
		if (s_instance)
			s_instance.DoAppendDeviceData(data);
	}

	/// <summary>
	/// True when a deep link from a notification is waiting and can be opened now. Links that are
	/// no longer valid are dropped.
	/// </summary>
	public static bool CanOpenDeepLink()
	{
		while (s_deepLinks.Count > 0 && !s_deepLinks.Peek().IsValid)
			s_deepLinks.Dequeue();

		return s_deepLinks.Count > 0 && s_deepLinks.Peek().CanOpen;
	}

	public static void OpenNextDeepLink()
	{
		if (CanOpenDeepLink())
			s_deepLinks.Dequeue().Open();
	}

	//--------------------------------------------------------------------------------
	// Platform overrides
	//--------------------------------------------------------------------------------

	protected virtual void DoScheduleLocalNotification(string key, long secondsFromNow, string title, string subtitle, string icon, Hashtable data)
	{
		if (!string.IsNullOrEmpty(key))
			DoClearLocalNotification(key);

		m_localNotifications.Add(new LocalNotification()
		{
			key = key,
			fireTime = DateTime.UtcNow.AddSeconds(secondsFromNow),
			title = title,
			subtitle = subtitle,
			icon = icon,
			data = data,
		});
	}

	protected virtual void DoClearLocalNotification(string key)
	{
		m_localNotifications.RemoveAll(n => n.key == key);
	}

	protected virtual void DoClearAllLocalNotifications()
	{
		m_localNotifications.Clear();
	}

	protected virtual void DoAppendDeviceData(Hashtable data)
	{
	}

	/// <summary>
	/// Takes every notification that has come due as received.
	/// </summary>
	protected virtual void DoCheckForNotifications()
	{
		DateTime now = DateTime.UtcNow;
		List<LocalNotification> received = m_localNotifications.FindAll(n => n.fireTime <= now);
		m_localNotifications.RemoveAll(n => n.fireTime <= now);

		foreach (LocalNotification notification in received)
		{
			if (notification.data != null)
				ProcessExtraData(notification.data);
		}
	}

	//--------------------------------------------------------------------------------
	// Helpers for the platforms
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Queues the deep link a received notification carries (see DeepLink.GenerateData).
	/// </summary>
	protected void ProcessExtraData(Hashtable data)
	{
		string url = data["url"] as string;
		DeepLink link = DeepLink.CreateFromUrl(url);
		if (link != null)
			s_deepLinks.Enqueue(link);
	}

	protected void CheckForNotifications()
	{
		DoCheckForNotifications();
	}

	//--------------------------------------------------------------------------------

	protected virtual void Awake()
	{
		s_instance = this;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	/// <summary>
	/// Notifications opened while the game was in the background are picked up on resume.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (!paused)
			CheckForNotifications();
	}
}
