/*
 * Generic helpers that move collections of SaveGameElement records to and from the ArrayList and
 * Hashtable shapes used in save data, merge two collections, and render them as debug text. Lists
 * are stored as ArrayLists of per-element Hashtables, and dictionaries as Hashtables keyed by the
 * same strings. Loading builds each element with new T() followed by FromHashtable. Merging adds
 * missing elements through Copy, merges existing ones through Merge, and returns how many were
 * added or changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class SaveGameUtils
{
    public static ArrayList ListToArrayList<T>(List<T> list) where T : SaveGameElement<T>, new()
    {
        ArrayList arrayList = new ArrayList(list.Count);
        foreach (var saveElement in list)
        {
            arrayList.Add(saveElement.ToHashtable());
        }

        return arrayList;
    }

    public static void ListFromArrayList<T>(List<T> list, ArrayList data) where T : SaveGameElement<T>, new()
    {
        // Each entry must be a Hashtable, or the foreach cast throws. Elements equal to one
        // already in the list are skipped, so for transactions a repeated id keeps the first
        // record loaded.
        foreach (Hashtable element in data)
        {
            T saveElement = new T();
            saveElement.FromHashtable(element);

            if (!list.Contains(saveElement))
            {
                list.Add(saveElement);
            }
        }
    }

    /// <summary>
    /// Matches by Equals, which for transactions means by id. Example: a list with ids A and B
    /// merged with B (changed) and C merges B, appends C, and returns 2.
    /// </summary>
    public static int MergeList<T>(List<T> list, List<T> otherList) where T : SaveGameElement<T>, IEquatable<T>, new()
    {
        int mergeCount = 0;
        foreach (T otherElement in otherList)
        {
            // This is a linear search for each incoming element, so the cost grows with the size
            // of both lists multiplied together.
            T element = list.Find(e => e.Equals(otherElement));
            if (element == null)
            {
                ++mergeCount;
                list.Add(otherElement.Copy());
                continue;
            }

            if (element.Merge(otherElement))
            {
                ++mergeCount;
            }
        }

        return mergeCount;
    }

    public static string ListToDebugString<T>(string title, List<T> list, bool expanded, int maxCount = int.MaxValue)
    {
        string s = string.Format("[{0}] ({1})", title, list.Count);

        if (list.Count > 0 && expanded)
        {
            int count = 0;
            foreach (T item in list)
            {
                // The counter is bumped before the check. With maxCount 3 and five items it
                // reaches 4, stops after three lines and adds the truncation note. With exactly
                // three items it ends at 3, and no note appears.
                if (++count > maxCount)
                {
                    break;
                }

                s += ('\n' + item.ToString());
            }

            if (count > maxCount)
            {
                s += "\n... (truncated)";
            }
        }

        return s;
    }

    public static Hashtable DictionaryToHashtable<T>(Dictionary<string, T> dictionary) where T : SaveGameElement<T>, new()
    {
        Hashtable data = new Hashtable(dictionary.Count);
        foreach (KeyValuePair<string, T> pair in dictionary)
        {
            data[pair.Key] = pair.Value.ToHashtable();
        }

        return data;
    }

    /// <summary>
    /// A key already present is replaced by the loaded value rather than merged. Keys must be
    /// strings and values Hashtables, or the casts throw.
    /// </summary>
    public static void DictionaryFromHashtable<T>(Dictionary<string, T> dictionary, Hashtable data) where T : SaveGameElement<T>, new()
    {
        foreach (DictionaryEntry pair in data)
        {
            string key = (string)pair.Key;
            T value = new T();
            value.FromHashtable((Hashtable)pair.Value);

            dictionary[key] = value;
        }
    }

    /// <summary>
    /// Returns how many entries were added or changed. Keys missing here are added as copies.
    /// </summary>
    public static int MergeDictionary<T>(Dictionary<string, T> dictionary, Dictionary<string, T> otherDictionary) where T : SaveGameElement<T>, new()
    {
        int mergedCount = 0;
        foreach (KeyValuePair<string, T> otherPair in otherDictionary)
        {
            T value;
            if (dictionary.TryGetValue(otherPair.Key, out value))
            {
                if (value.Merge(otherPair.Value))
                {
                    ++mergedCount;
                }
            }
            else
            {
                ++mergedCount;
                dictionary[otherPair.Key] = otherPair.Value.Copy();
            }
        }

        return mergedCount;
    }

    public static string DictionaryToDebugString<T>(string title, Dictionary<string, T> dictionary, bool expanded, int maxCount = int.MaxValue)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("[{0}] ({1})", title, dictionary.Count);

        if (dictionary.Count > 0 && expanded)
        {
            // sort the keys
            List<string> keys = new List<string>(dictionary.Keys);
            // Case-insensitive ordinal order prints "apple", "Banana", "cherry" in that order,
            // whatever the dictionary's internal order is.
            keys.Sort(StringComparer.OrdinalIgnoreCase);

            int count = 0;
            foreach (string key in keys)
            {
                if (++count > maxCount)
                {
                    break;
                }

                // Append(object) uses the value's ToString, so transactions print in the form
                // their ToString builds.
                sb.Append('\n').Append(key).Append(" = ").Append(dictionary[key]);
            }

            if (count > maxCount)
            {
                sb.Append("\n... (truncated)");
            }
        }

        return sb.ToString();
    }

    public static bool Backup(string path)
    {
        return false;
    }

    public static bool Restore(string path)
    {
        return false;
    }
}
