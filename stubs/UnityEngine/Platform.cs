// Stands in for UnityEngine's immediate-mode GUI (GUI, GUILayout: nothing is drawn; a button the driver presses by its label
// returns true once, in the next OnGUI pass that draws it), LightmapSettings
// and AndroidJavaClass/AndroidJavaObject, which stand in for the game maker's Java helpers the game calls (no Java VM here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle(); } }
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
		public Font font { get; set; }
	}

	public class GUIContent
	{
		public string text { get; set; }
		public Texture image { get; set; }
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle box { get; set; } = new GUIStyle();
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get; set; } = new GUISkin();
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return DrawButton(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return DrawButton(text); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static string TextField(Rect position, string text) { return text; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }

		static readonly List<string> s_drawn = new List<string>();
		static readonly List<string> s_drawing = new List<string>();
		static string s_pressed;

		/// <summary>
		/// The labels of the buttons the last pass drew.
		/// </summary>
		internal static IList<string> Buttons { get { return s_drawn.AsReadOnly(); } }

		/// <summary>
		/// A button of an OnGUI pass: true when the driver pressed its label before the pass.
		/// </summary>
		internal static bool DrawButton(string text)
		{
			s_drawing.Add(text);
			if (text != s_pressed) return false;
			s_pressed = null;
			return true;
		}

		/// <summary>
		/// Ends an OnGUI pass: its buttons are the ones a press can reach, and a press no button took is lost.
		/// </summary>
		internal static void EndPass()
		{
			s_drawn.Clear();
			s_drawn.AddRange(s_drawing);
			s_drawing.Clear();
			s_pressed = null;
		}

		/// <summary>
		/// Presses the button of that label for the next pass; false if the last pass drew none.
		/// </summary>
		internal static bool Press(string text)
		{
			if (!s_drawn.Contains(text)) return false;
			s_pressed = text;
			return true;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DrawButton(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DrawButton(text); }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
	}

	//---------------------------------------------------------------------
	public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1, Single = 0, Dual = 1 }

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
		public Texture2D lightmapColor { get { return lightmapFar; } set { lightmapFar = value; } }
		public Texture2D lightmapDir { get { return lightmapNear; } set { lightmapNear = value; } }
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightmapsMode lightmapsMode { get; set; }
	}

	//---------------------------------------------------------------------
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// The Java classes are the game maker's helpers; their stand-ins here:
	/// com.altedor.shared.PathUtils.getDataPath(name) → a folder of that name in the data folder;
	/// com.altedor.shared.FacebookLink.open(appUrl, webUrl) → opens the web link (Application.OpenURL).
	/// Any other class is not found, as on a device without it.
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			if (!s_classes.Contains(className)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			m_className = className;
		}

		static readonly HashSet<string> s_classes = new HashSet<string> { "com.altedor.shared.PathUtils", "com.altedor.shared.FacebookLink" };

		protected static object CallJava(string className, string method, object[] args)
		{
			switch (className + "." + method)
			{
				case "com.altedor.shared.PathUtils.getDataPath":
				{
					string path = Path.Combine(Application.persistentDataPath, Convert.ToString(args[0]));
					Directory.CreateDirectory(path);
					return path;
				}
				case "com.altedor.shared.FacebookLink.open":
					Application.OpenURL(Convert.ToString(args[1]));
					return null;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + method);
		}

		public void Call(string methodName, params object[] args) { CallJava(m_className, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)CallJava(m_className, methodName, args); }
		public void CallStatic(string methodName, params object[] args) { CallJava(m_className, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)CallJava(m_className, methodName, args); }
		public T GetStatic<T>(string fieldName) { throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
