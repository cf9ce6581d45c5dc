using UnityEngine;

/// <summary>
/// What kind of device the game runs on.
/// </summary>
public static class PlatformUtils
{
	/// <summary>
	/// The platform name sent with analytics.
	/// </summary>
	public static string TargetPlatform
	{
		get { return Application.platform.ToString(); }
	}

	/// <summary>
	/// An Android device that reports itself as a console: a TV box, driven by a remote or gamepad.
	/// </summary>
	public static bool IsAndroidTV()
	{
		return Application.platform == RuntimePlatform.Android && SystemInfo.deviceType == DeviceType.Console;
	}

	public static bool IsTV()
	{
		return IsAndroidTV() || Application.platform == RuntimePlatform.tvOS;
	}

	/// <summary>
	/// TVs have no touch screen, so the GUI starts in controller mode there.
	/// </summary>
	public static bool IsGamepadEnabledByDefault()
	{
		return IsTV();
	}

	/// <summary>
	/// Whether render textures may be multisampled; Android GPUs are left out.
	/// </summary>
	public static bool IsAntiAliasingSupported()
	{
		return Application.platform != RuntimePlatform.Android;
	}
}
