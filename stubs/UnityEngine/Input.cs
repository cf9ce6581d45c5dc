// Stands in for UnityEngine.Input and KeyCode: keys fed by Engine.PressKey/ReleaseKey; no touches, mouse or devices.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43,
		Comma = 44, Minus = 45, Period = 46, Slash = 47, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightCommand = 309, RightApple = 309, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
		JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_pressedSinceFrame = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_releasedSinceFrame = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();

		internal static void ResetState()
		{
			DefaultButtons();
			s_held.Clear(); s_pressedSinceFrame.Clear(); s_releasedSinceFrame.Clear(); s_down.Clear(); s_up.Clear();
			s_typed = s_inputString = "";
		}

		static string s_typed = "", s_inputString = "";

		internal static void Type(string text) { s_typed += text; }

		internal static void Press(KeyCode key)
		{
			if (s_held.Add(key)) s_pressedSinceFrame.Add(key);
		}

		internal static void Release(KeyCode key)
		{
			if (s_held.Remove(key)) s_releasedSinceFrame.Add(key);
		}

		internal static void BeginFrame()
		{
			s_down.Clear(); s_up.Clear();
			s_down.UnionWith(s_pressedSinceFrame);
			s_up.UnionWith(s_releasedSinceFrame);
			s_pressedSinceFrame.Clear(); s_releasedSinceFrame.Clear();
			s_inputString = s_typed; s_typed = "";
		}

		public static bool GetKey(KeyCode key) { return s_held.Contains(key) || s_down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		/// <summary>
		/// An unknown key name gives KeyCode.None here, so the string overloads return false. Unity
		/// instead throws ArgumentException for a key name it does not know.
		/// </summary>
		static KeyCode KeyFromName(string name)
		{
			switch (name)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": case "enter": return KeyCode.Return;
				case "backspace": return KeyCode.Backspace;
				case "tab": return KeyCode.Tab;
			}
			KeyCode k;
			if (Enum.TryParse(name, true, out k)) return k;
			return KeyCode.None;
		}

		static readonly Dictionary<string, KeyCode[]> s_buttons = new Dictionary<string, KeyCode[]>();

		/// The input manager's buttons, from the keyboard: Unity's defaults and the game's trick buttons (arrow keys).
		static void DefaultButtons()
		{
			s_buttons.Clear();
			s_buttons["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
			s_buttons["Fire2"] = new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
			s_buttons["Fire3"] = new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
			s_buttons["Jump"] = new[] { KeyCode.Space };
			s_buttons["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
			s_buttons["Cancel"] = new[] { KeyCode.Escape };
			s_buttons["Trick Left"] = new[] { KeyCode.LeftArrow };
			s_buttons["Trick Right"] = new[] { KeyCode.RightArrow };
			s_buttons["Trick Up"] = new[] { KeyCode.UpArrow };
			s_buttons["Trick Down"] = new[] { KeyCode.DownArrow };
		}

		internal static void MapButton(string buttonName, KeyCode[] keys) { s_buttons[buttonName] = keys; }

		static KeyCode[] ButtonKeys(string buttonName)
		{
			if (s_buttons.Count == 0) DefaultButtons();
			KeyCode[] keys;
			if (buttonName == null || !s_buttons.TryGetValue(buttonName, out keys)) throw new ArgumentException("Input Button " + buttonName + " is not setup.");
			return keys;
		}

		/// <summary>
		/// This returns the raw value with no smoothing. Unity's GetAxis instead moves toward the
		/// raw value over several frames, at the input manager's sensitivity and gravity.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
				case "Mouse X": case "Mouse Y": case "Mouse ScrollWheel": return 0f;
				default:
					if (axisName != null && axisName.StartsWith("Fire")) return GetButton(axisName) ? 1f : 0f;
					throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			}
		}

		public static bool GetButton(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKey(k)) return true; return false; }
		public static bool GetButtonDown(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKeyDown(k)) return true; return false; }
		public static bool GetButtonUp(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKeyUp(k)) return true; return false; }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static bool anyKey { get { return s_held.Count > 0; } }
		public static bool anyKeyDown { get { return s_down.Count > 0; } }
		public static string inputString { get { return s_inputString; } }
		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// This is always zero here. Unity reports how far the scroll wheel moved this frame.
		/// </summary>
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool touchSupported { get { return false; } }
		public static bool multiTouchEnabled { get; set; }
		public static bool mousePresent { get { return true; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
		public static bool simulateMouseWithTouches { get; set; }
		public static void ResetInputAxes() { s_held.Clear(); s_down.Clear(); s_up.Clear(); }
	}
}
