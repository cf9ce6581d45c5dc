using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class NotificationManager_Android : NotificationManager
{
    [Tooltip("This is found on the google developers console")]
    public string projectNumber;

    string m_registrationId;

    /// <summary>
    /// The platform returns the notification id. Keeping it under the key in PlayerPrefs lets
    /// DoClearLocalNotification cancel it after a restart.
    /// </summary>
    protected override void DoScheduleLocalNotification(string key, long secondsFromNow, string title, string subtitle, string icon, Hashtable data)
    {
        // https://developer.android.com/reference/android/app/Notification.html
        AndroidNotificationConfiguration config = new AndroidNotificationConfiguration(secondsFromNow, title, subtitle, string.Empty);
        config.extraData = data.toJson();
        config.smallIcon = icon;

        int notificationId = EtceteraAndroid.scheduleNotification(config);
        // Notifications scheduled without a key cannot be cancelled one at a time, only through
        // cancel-all.
        if (!string.IsNullOrEmpty(key)) PlayerPrefs.SetInt(key, notificationId);
    }

    protected override void DoClearLocalNotification(string key)
    {
        if (!string.IsNullOrEmpty(key))
        {
            // GetInt returns 0 for a key that was never stored, so 0 is passed to cancel in that
            // case.
            int notificationId = PlayerPrefs.GetInt(key);
            EtceteraAndroid.cancelNotification(notificationId);
        }
    }

    protected override void DoClearAllLocalNotifications()
    {
        EtceteraAndroid.cancelAllNotifications();
    }

    protected override void DoAppendDeviceData(Hashtable data)
    {
        // The GCM id is left out until registration succeeds. A failed registration resets it to
        // empty.
        if (!string.IsNullOrEmpty(m_registrationId))
        {
            data["gcm_id"] = m_registrationId;
        }
    }

    void OnRemoteNotificationReceived(Dictionary<string, object> data)
    {
        ProcessExtraData(new Hashtable(data));
    }

    void OnRemoteRegistrationSucceeded(string registrationId)
    {
        m_registrationId = registrationId;
        // Pushes the new registration id to the server through the device data appended above.
        OnlineManager.Instance.UpdateDevice();
    }

    void OnRemoteRegistrationFailed(string error)
    {
        m_registrationId = string.Empty;
    }

    void OnRemoteUnregistrationSucceeded()
    {
        // Whatever
    }

    void OnRemoteUnregistrationFailed(string error)
    {
        // Whatever
    }

    protected override void DoCheckForNotifications()
    {
        GoogleCloudMessaging.checkForNotifications();
    }

    /// <summary>
    /// Handlers are subscribed before register is called so the registration result event is not
    /// missed.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        GoogleCloudMessagingManager.notificationReceivedEvent += OnRemoteNotificationReceived;
        GoogleCloudMessagingManager.registrationSucceededEvent += OnRemoteRegistrationSucceeded;
        GoogleCloudMessagingManager.registrationFailedEvent += OnRemoteRegistrationFailed;
        GoogleCloudMessagingManager.unregistrationSucceededEvent += OnRemoteUnregistrationSucceeded;
        GoogleCloudMessagingManager.unregistrationFailedEvent += OnRemoteUnregistrationFailed;

        GoogleCloudMessaging.register(projectNumber);

        CheckForNotifications();
    }
}
