using UnityEngine;

/// <summary>
/// Keeps the trails under it from streaking: they are cleared whenever the object is enabled
/// (a reused or re-shown trail would draw a line from where it last was) and whenever the world
/// origin moves.
/// </summary>
public class FXTrail : MonoBehaviour
{
	private TrailRenderer[] m_trails;

	private void Clear()
	{
		foreach (TrailRenderer trail in m_trails)
		{
			trail.Clear();
		}
	}

	private void OnLocationOriginChanged(Vector3 offset)
	{
		Clear();
	}

	private void Awake()
	{
		m_trails = GetComponentsInChildren<TrailRenderer>(true);
	}

	private void OnEnable()
	{
		Clear();
		Location.OriginChanged += OnLocationOriginChanged;
	}

	private void OnDisable()
	{
		Location.OriginChanged -= OnLocationOriginChanged;
	}
}
