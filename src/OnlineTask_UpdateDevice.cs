using System.Collections;
using UnityEngine;
using I2.Loc;

/// <summary>
/// Sends the current language code together with the notification device data.
/// </summary>
public class OnlineTask_UpdateDevice : OnlineTask
{
	public OnlineTask_UpdateDevice()
	{
	}

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.UpdateDevice; } }
	public override string Url { get { return "/device/update"; } }

	protected override Hashtable GetPostData ()
	{
		Hashtable postData = new Hashtable();
		// The language is written first, so AppendDeviceData can overwrite it if it uses the same
		// key.
		postData["language"] = LocalizationManager.CurrentLanguageCode;

		NotificationManager.AppendDeviceData(postData);

		return postData;
	}
}
