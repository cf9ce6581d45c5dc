using Ionic.Zip;
using UnityEngine;

/// <summary>
/// Adds nothing to NotificationManager, so all notification behaviour on this platform is inherited
/// unchanged.
/// </summary>
public class NotificationManager_iOS : NotificationManager
{

}
