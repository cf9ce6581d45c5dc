// Stands in for UnityEngine's Time, Debug, Application, PlayerPrefs, Screen, SystemInfo and the platform enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// Frame time; realtimeSinceStartup follows the frames the driver runs (unscaled), so runs are repeatable.
	public static class Time
	{
		static float s_time, s_unscaledTime, s_fixedTime, s_deltaTime, s_unscaledDeltaTime, s_realtime, s_savedDelta;
		static int s_frameCount;
		static bool s_inFixedStep;

		public static float time { get { return s_inFixedStep ? s_fixedTime : s_time; } }
		public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
		public static float unscaledTime { get { return s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float fixedTime { get { return s_fixedTime; } }
		public static float fixedUnscaledTime { get { return s_fixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		/// <summary>
		/// This is not smoothed here, unlike Unity, which smooths over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return s_frameCount; } }
		public static int renderedFrameCount { get { return s_frameCount; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static float timeSinceLevelLoad { get { return s_time; } }
		public static bool inFixedTimeStep { get { return s_inFixedStep; } }
		public static int captureFramerate { get; set; }

		internal static void ResetClock()
		{
			s_time = s_unscaledTime = s_fixedTime = s_deltaTime = s_unscaledDeltaTime = s_realtime = 0f;
			s_frameCount = 0;
			s_inFixedStep = false;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
			timeScale = 1f;
		}

		internal static void BeginFrame(float dt)
		{
			s_frameCount++;
			s_unscaledDeltaTime = dt;
			s_unscaledTime += dt;
			s_realtime += dt;
			s_deltaTime = Mathf.Min(dt, maximumDeltaTime) * timeScale;
			s_time += s_deltaTime;
		}

		internal static void BeginFixedStep()
		{
			s_fixedTime += fixedDeltaTime;
			s_inFixedStep = true;
		}

		internal static void EndFixedStep() { s_inFixedStep = false; }
	}

	//---------------------------------------------------------------------
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	/// Writes to standard error.
	public static class Debug
	{
		/// <summary>
		/// Always true here; Unity gives false in a player not built for development.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static ILogger unityLogger { get { return s_logger; } }
		public static ILogger logger { get { return s_logger; } }
		static readonly Logger s_logger = new Logger();

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
			Application.RaiseLog(text, type == LogType.Exception ? Environment.StackTrace : "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }
		/// <summary>
		/// Does nothing here; Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
		void Log(object message);
	}

	public class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
		public void Log(object message) { if (logEnabled) Debug.Log(message); }
	}

	//---------------------------------------------------------------------
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
		PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
		English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19,
		Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
		Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35,
		Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
	}

	public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		static readonly List<string> s_openedUrls = new List<string>();
		static int s_loadedLevel;
		static string s_loadedLevelName = "";

		public static string persistentDataPath { get { return Engine.DataPath; } }
		public static string temporaryCachePath { get { string p = Path.Combine(Engine.DataPath, "cache"); Directory.CreateDirectory(p); return p; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static bool isEditor { get { return Engine.Platform == RuntimePlatform.OSXEditor || Engine.Platform == RuntimePlatform.WindowsEditor || Engine.Platform == RuntimePlatform.LinuxEditor; } }
		public static bool isMobilePlatform { get { return Engine.Platform == RuntimePlatform.Android || Engine.Platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isConsolePlatform { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get; internal set; } = true;
		public static bool isLoadingLevel { get { return false; } }
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static string bundleIdentifier { get { return identifier; } }
		public static string identifier { get; set; } = "com.company.game";
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string cloudProjectId { get { return ""; } }
		/// The machine's locale (LANG, e.g. fr_FR.UTF-8 is French); English when it names none (C, POSIX, unset).
		public static SystemLanguage systemLanguage { get; set; } = LocaleLanguage();
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.DeveloperBuild; } }
		public static bool genuine { get { return true; } }
		public static bool genuineCheckAvailable { get { return false; } }
		public static int loadedLevel { get { return s_loadedLevel; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static int levelCount { get { return 1; } }

		internal static List<string> OpenedUrls { get { return s_openedUrls; } }
		internal static bool QuitRequested { get; private set; }

		/// <summary>
		/// The address is only recorded; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { s_openedUrls.Add(url); }
		/// <summary>
		/// Only records the request; Unity closes the player.
		/// </summary>
		public static void Quit() { QuitRequested = true; }
		/// <summary>
		/// Each load adds one to loadedLevel whatever the name; Unity reports the build index of
		/// the scene loaded.
		/// </summary>
		public static void LoadLevel(string name)
		{
			s_loadedLevelName = name;
			s_loadedLevel++;
			Engine.LoadLevel(name);
		}
		/// <summary>
		/// The index goes on as its digits, so index 2 loads the level named "2", and loadedLevel
		/// ends at 2 after the increment; Unity loads the scene at that build index.
		/// </summary>
		public static void LoadLevel(int index) { s_loadedLevel = index - 1; LoadLevel(index.ToString(CultureInfo.InvariantCulture)); }
		/// <summary>
		/// Loads at once and returns an operation already done; Unity loads in the background.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation { isDone = true }; }
		public static void ExternalCall(string functionName, params object[] args) { }
		public static void CaptureScreenshot(string filename) { }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}

		internal static void ResetState()
		{
			s_openedUrls.Clear();
			QuitRequested = false;
			s_loadedLevel = 0;
			s_loadedLevelName = "";
			targetFrameRate = -1;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			isFocused = true;
			systemLanguage = LocaleLanguage();
		}

		static SystemLanguage LocaleLanguage()
		{
			string code = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('_', '.', '@')[0];
			if (code.Length < 2 || code == "C" || code == "POSIX") return SystemLanguage.English;
			try
			{
				SystemLanguage language;
				return Enum.TryParse(CultureInfo.GetCultureInfo(code).EnglishName, out language) ? language : SystemLanguage.Unknown;
			}
			catch (CultureNotFoundException)
			{
				return SystemLanguage.Unknown;
			}
		}
	}

	//---------------------------------------------------------------------
	/// Kept in a text file in the data folder; read on first use, written by Save (and Engine.Quit).
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); } }

		internal static void ClearCache() { s_values = null; }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3) continue;
							string key = Unescape(parts[1]), value = Unescape(parts[2]);
							switch (parts[0])
							{
								case "i": s_values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
								case "f": s_values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
								default: s_values[key] = value; break;
							}
						}
					}
				}
				return s_values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			if (s_values == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in s_values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
		}
	}

	//---------------------------------------------------------------------
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool fullScreen { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef0123456789abcdef";
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		/// <summary>
		/// Memory, graphics and device values are fixed in this stub; Unity reports the running
		/// device.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return ""; } }
		public static string graphicsDeviceVersion { get { return ""; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return ""; } }
		public static bool supportsVibration { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static int maxTextureSize { get { return 4096; } }
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
		public static int antiAliasing { get; set; }
		public static int GetQualityLevel() { return s_level; }
		public static void SetQualityLevel(int index) { s_level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = index; }
		/// <summary>
		/// One fixed name here; Unity lists the quality levels set up in the project.
		/// </summary>
		public static string[] names { get { return new string[] { "Default" }; } }
		static int s_level;
	}
}
