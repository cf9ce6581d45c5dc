using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives each closed type its own static registry of enabled instances, kept in enable order.
/// </summary>
public class Modifier_List<T> : Modifier where T : Modifier_List<T>
{
	private static List<T> s_instances = new List<T>();

	protected static List<T> Instances {
		get { return s_instances; }
	}

	protected override void OnEnable()
	{
		Instances.Add(this as T);
	}

	protected override void OnDisable()
	{
		Instances.Remove(this as T);
	}
}
