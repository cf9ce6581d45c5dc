/// <summary>
/// Stub notification manager.
/// </summary>
using System.Collections;

/// <summary>
/// Every scheduling and clearing request is accepted and ignored, so no local notification is ever
/// set or removed.
/// </summary>
public class NotificationManager_None : NotificationManager {
	protected override void DoScheduleLocalNotification(string key, long secondsFromNow, string title, string subtitle, string icon, Hashtable data) {
	}

	protected override void DoClearLocalNotification(string key) {
	}

	protected override void DoClearAllLocalNotifications() {
	}
}
