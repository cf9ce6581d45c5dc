using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The load state of one bundle and who references it. An owner is any object (a component, an
/// asset or a name); each owner counts once however often it adds a reference.
/// </summary>
public class BundleReference
{
	public enum State
	{
		Unloaded,
		Loading,
		Loaded
	}

	private Bundle m_bundle;
	private HashSet<object> m_owners = new HashSet<object>();
	private State m_state = State.Unloaded;
	private int m_loadStartFrame;
	private List<Object> m_assets = new List<Object>();

	public BundleReference(Bundle bundle)
	{
		m_bundle = bundle;
	}

	public Bundle Bundle
	{
		get { return m_bundle; }
	}

	public bool IsReferenced
	{
		get { return m_owners.Count > 0; }
	}

	public bool IsLoaded
	{
		get { return m_state == State.Loaded; }
	}

	public bool HasReference(object owner)
	{
		return m_owners.Contains(owner);
	}

	public void AddReference(object owner)
	{
		m_owners.Add(owner);
	}

	public void RemoveReference(object owner)
	{
		m_owners.Remove(owner);
	}

	/// <summary>
	/// Starts loading a referenced bundle and unloads an unreferenced one.
	/// </summary>
	public void UpdateLoad()
	{
		if (IsReferenced && m_state == State.Unloaded)
		{
			m_state = State.Loading;
			m_loadStartFrame = Time.frameCount;
		}
		else if (!IsReferenced && m_state != State.Unloaded)
		{
			m_assets.Clear();
			m_state = State.Unloaded;
		}
	}

	/// <summary>
	/// Finishes a load started on an earlier frame; a load takes a frame unless forced.
	/// </summary>
	public void UpdateLink(bool force)
	{
		if (m_state == State.Loading && (force || Time.frameCount > m_loadStartFrame))
		{
			foreach (string path in m_bundle.assetPaths)
			{
				m_assets.Add(Resources.Load(path));
			}
			m_state = State.Loaded;
		}
	}
}
