using UnityEngine;
using System;

/// <summary>
/// A prefab to be placed under a parent the first time it is wanted, so a screen can hold a piece
/// it shares with others without carrying its own copy.
/// </summary>
[Serializable]
public class PrefabReference
{
	public GameObject prefab;
	public Transform parent;

	[NonSerialized]
	private GameObject m_instance;

	/// <summary>
	/// The component T of the instance, instantiating the prefab under parent (at its origin, on
	/// its layer) on the first call.
	/// </summary>
	public T GetInstance<T>() where T : Component
	{
		if (!m_instance)
		{
			m_instance = TransformUtils.Instantiate(prefab, parent, true, true);
		}
		return m_instance.GetComponent<T>();
	}
}
