using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An ordered list of live instances of one prefab under a parent, at most maxCount of them.
/// Despawned instances are deactivated and kept for the next Spawn; onCreate runs once for each
/// new instance. Insert, RemoveAt, Sort, Reverse and the setter only reorder the live instances.
/// </summary>
public class PoolList<T> : IList<T> where T : Component
{
	private T m_prefab;
	private Transform m_parent;
	private int m_maxCount;
	private Action<T> m_onCreate;
	private List<T> m_items = new List<T>();
	private Stack<T> m_despawned = new Stack<T>();

	public PoolList(T prefab, Transform parent, int maxCount, Action<T> onCreate)
	{
		m_prefab = prefab;
		m_parent = parent;
		m_maxCount = maxCount;
		m_onCreate = onCreate;
	}

	public int Count
	{
		get { return m_items.Count; }
	}

	/// <summary>
	/// True when maxCount instances are live; Spawn then gives null.
	/// </summary>
	public bool IsFull
	{
		get { return m_items.Count >= m_maxCount; }
	}

	public T this[int index]
	{
		get { return m_items[index]; }
		set { m_items[index] = value; }
	}

	/// <summary>
	/// Activates a despawned instance, or creates one, and adds it at the end.
	/// </summary>
	public T Spawn()
	{
		if (IsFull)
		{
			return null;
		}

		T item;
		if (m_despawned.Count > 0)
		{
			item = m_despawned.Pop();
		}
		else
		{
			item = TransformUtils.Instantiate(m_prefab, m_parent);
			if (m_onCreate != null)
			{
				m_onCreate(item);
			}
		}

		item.gameObject.SetActive(true);
		m_items.Add(item);
		return item;
	}

	public void Despawn(T item)
	{
		if (m_items.Remove(item))
		{
			item.gameObject.SetActive(false);
			m_despawned.Push(item);
		}
	}

	public void DespawnAll()
	{
		for (int i = m_items.Count - 1; i >= 0; --i)
		{
			Despawn(m_items[i]);
		}
	}

	public int FindIndex(Predicate<T> match)
	{
		return m_items.FindIndex(match);
	}

	public void RemoveAt(int index)
	{
		m_items.RemoveAt(index);
	}

	public void Insert(int index, T item)
	{
		m_items.Insert(index, item);
	}

	public void Sort(Comparison<T> comparison)
	{
		m_items.Sort(comparison);
	}

	public void Reverse()
	{
		m_items.Reverse();
	}

	//------------------------------------------------------------------------------------------
	// IList<T>, so the live instances can be passed as a list

	int IList<T>.IndexOf(T item) { return m_items.IndexOf(item); }
	bool ICollection<T>.IsReadOnly { get { return false; } }
	void ICollection<T>.Add(T item) { m_items.Add(item); }
	bool ICollection<T>.Remove(T item) { return m_items.Remove(item); }
	void ICollection<T>.Clear() { DespawnAll(); }
	bool ICollection<T>.Contains(T item) { return m_items.Contains(item); }
	void ICollection<T>.CopyTo(T[] array, int arrayIndex) { m_items.CopyTo(array, arrayIndex); }
	public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return m_items.GetEnumerator(); }
}
