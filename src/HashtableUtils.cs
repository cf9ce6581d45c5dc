using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Typed reads from a Hashtable of parsed JSON or save data, where a number may be held as any
/// numeric type (or as text). A missing key gives the default passed in.
/// </summary>
public static class HashtableUtils
{
	public static string GetString(Hashtable table, string key, string defaultValue)
	{
		return Get(table, key, defaultValue, Convert.ToString);
	}

	public static int GetInt(Hashtable table, string key, int defaultValue)
	{
		return Get(table, key, defaultValue, Convert.ToInt32);
	}

	public static float GetFloat(Hashtable table, string key, float defaultValue)
	{
		return Get(table, key, defaultValue, Convert.ToSingle);
	}

	public static bool GetBool(Hashtable table, string key, bool defaultValue)
	{
		return Get(table, key, defaultValue, Convert.ToBoolean);
	}

	/// <summary>
	/// The nested table under key, or null.
	/// </summary>
	public static Hashtable GetHashtable(Hashtable table, string key)
	{
		return table[key] as Hashtable;
	}

	/// <summary>
	/// The list under key, or null.
	/// </summary>
	public static ArrayList GetArrayList(Hashtable table, string key)
	{
		return table[key] as ArrayList;
	}

	/// <summary>
	/// The value under key converted with the invariant culture, or the default if it is missing.
	/// </summary>
	private static T Get<T>(Hashtable table, string key, T defaultValue, Func<object, IFormatProvider, T> convert)
	{
		object value = table[key];
		return value != null ? convert(value, CultureInfo.InvariantCulture) : defaultValue;
	}

	/// <summary>
	/// The enum value stored by name (or number); the enum's default if the key is missing.
	/// </summary>
	public static T GetEnum<T>(Hashtable table, string key) where T : struct
	{
		object value = table[key];
		return value != null ? (T)Enum.Parse(typeof(T), Convert.ToString(value, CultureInfo.InvariantCulture)) : default(T);
	}
}
