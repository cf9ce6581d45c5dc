using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// List and array helpers that work the same on both. Contains, Find and AddRangeUnique are also
/// extension methods, so arrays get them without System.Linq.
/// </summary>
public static class ListUtils
{
	public static void ForEach<T>(IList<T> list, Action<T> action)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			action(list[i]);
		}
	}

	public static bool Contains<T>(this IList<T> list, T item)
	{
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		for (int i = 0; i < list.Count; ++i)
		{
			if (comparer.Equals(list[i], item))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The first item that matches, or the default (null) if none does.
	/// </summary>
	public static T Find<T>(this IList<T> list, Predicate<T> match)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (match(list[i]))
			{
				return list[i];
			}
		}
		return default(T);
	}

	/// <summary>
	/// The first live object of exactly the given type (not a subclass of it), or null.
	/// </summary>
	public static T FindByType<T>(List<T> list, Type type) where T : UnityEngine.Object
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] && list[i].GetType() == type)
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The first live object with the given name, or null.
	/// </summary>
	public static T FindByName<T>(List<T> list, string name) where T : UnityEngine.Object
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] && list[i].name == name)
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the items in random order (Fisher-Yates, on UnityEngine.Random).
	/// </summary>
	public static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; --i)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}

	/// <summary>
	/// Removes every matching item in place, keeping the order of the rest.
	/// </summary>
	public static void RemoveAllNoAlloc<T>(List<T> list, Predicate<T> match)
	{
		int kept = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			if (!match(list[i]))
			{
				list[kept] = list[i];
				++kept;
			}
		}
		list.RemoveRange(kept, list.Count - kept);
	}

	/// <summary>
	/// The items of a that are not in b, in the order of a.
	/// </summary>
	public static IList<T> Except<T>(T[] a, T[] b)
	{
		List<T> result = new List<T>(a.Length);
		for (int i = 0; i < a.Length; ++i)
		{
			if (!Contains(b, a[i]))
			{
				result.Add(a[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// Adds the items not already in the list.
	/// </summary>
	public static void AddRangeUnique<T>(this List<T> list, IEnumerable<T> items)
	{
		foreach (T item in items)
		{
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}
	}
}
