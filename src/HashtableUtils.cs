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
		object value = table[key];
		return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
	}

	public static int GetInt(Hashtable table, string key, int defaultValue)
	{
		object value = table[key];
		return value != null ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : defaultValue;
	}

	public static float GetFloat(Hashtable table, string key, float defaultValue)
	{
		object value = table[key];
		return value != null ? Convert.ToSingle(value, CultureInfo.InvariantCulture) : defaultValue;
	}

	public static bool GetBool(Hashtable table, string key, bool defaultValue)
	{
		object value = table[key];
		return value != null ? Convert.ToBoolean(value, CultureInfo.InvariantCulture) : defaultValue;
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
	/// The enum value stored by name (or number); the enum's default if the key is missing.
	/// </summary>
	public static T GetEnum<T>(Hashtable table, string key) where T : struct
	{
		object value = table[key];
		return value != null ? (T)Enum.Parse(typeof(T), Convert.ToString(value, CultureInfo.InvariantCulture)) : default(T);
	}
}
