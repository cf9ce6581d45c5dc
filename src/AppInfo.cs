using UnityEngine;

/// <summary>
/// Facts about this build of the app.
/// </summary>
public static class AppInfo
{
	/// <summary>
	/// The version players see, e.g. "1.4.2".
	/// </summary>
	public static string Version
	{
		get { return Application.version; }
	}

	/// <summary>
	/// The store the build is sold through: the App Store on Apple devices, Google Play on
	/// Android, none elsewhere.
	/// </summary>
	public static string StoreName
	{
		get
		{
			switch (Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
			case RuntimePlatform.tvOS:
				return "AppStore";
			case RuntimePlatform.Android:
				return "GooglePlay";
			default:
				return "None";
			}
		}
	}

	/// <summary>
	/// Names the build: app identifier and version.
	/// </summary>
	public static string Build
	{
		get { return Application.identifier + " " + Application.version; }
	}
}
