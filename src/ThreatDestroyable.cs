using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object the threat swallows when it reaches it. Enabled objects not yet swallowed are
/// listed in FreeInstances for the threat to test.
/// </summary>
public class ThreatDestroyable : MonoBehaviour
{
	public GameObject containEffect;

	public static List<ThreatDestroyable> FreeInstances = new List<ThreatDestroyable>();

	private bool m_isContained;

	/// <summary>
	/// A contained object leaves FreeInstances and plays its effect; releasing it puts it back.
	/// </summary>
	public void ContainByThreat(bool contained)
	{
		if (contained == m_isContained)
		{
			return;
		}

		m_isContained = contained;

		if (contained)
		{
			FreeInstances.Remove(this);

			if (containEffect)
			{
				Pool.Spawn(containEffect, transform.position, transform.rotation);
			}
		}
		else
		{
			FreeInstances.Add(this);
		}
	}

	/// <summary>
	/// Leaves FreeInstances at once, so a caller walking the list never meets it again.
	/// </summary>
	public void Despawn()
	{
		FreeInstances.Remove(this);
		Pool.Despawn(gameObject);
	}

	private void OnEnable()
	{
		m_isContained = false;
		FreeInstances.Add(this);
	}

	private void OnDisable()
	{
		FreeInstances.Remove(this);
	}
}
