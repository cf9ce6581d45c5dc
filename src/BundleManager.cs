using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads bundles while something references them. Changes take effect on the next frame, at the
/// end of the outermost reference scope if one is open (so a bundle released and referenced again
/// within a scope stays loaded), or at once when asked to be immediate. A load finishes a frame
/// after it starts, or at once on ForceLink.
/// </summary>
public class BundleManager : Singleton<BundleManager>
{
	[Tooltip("The bundles of the game")]
	public Bundle[] bundles = new Bundle[0];

	private Dictionary<Bundle, BundleReference> m_references = new Dictionary<Bundle, BundleReference>();
	private List<string> m_scopes = new List<string>();

	/// <summary>
	/// The reference record of a bundle, made on first use.
	/// </summary>
	public BundleReference FindBundle(Bundle bundle)
	{
		BundleReference reference;
		if (!m_references.TryGetValue(bundle, out reference))
		{
			reference = new BundleReference(bundle);
			m_references.Add(bundle, reference);
		}
		return reference;
	}

	public void AddReference(IList<Bundle> bundleList, object owner, bool immediate = false)
	{
		foreach (Bundle bundle in bundleList)
		{
			FindBundle(bundle).AddReference(owner);
		}
		if (immediate)
		{
			UpdateLoads();
		}
	}

	public void RemoveReference(IList<Bundle> bundleList, object owner, bool immediate = false)
	{
		foreach (Bundle bundle in bundleList)
		{
			FindBundle(bundle).RemoveReference(owner);
		}
		if (immediate)
		{
			UpdateLoads();
		}
	}

	public bool IsLoaded(IList<Bundle> bundleList)
	{
		foreach (Bundle bundle in bundleList)
		{
			if (!FindBundle(bundle).IsLoaded)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Finishes loading the referenced bundles of the list now.
	/// </summary>
	public void ForceLink(IList<Bundle> bundleList)
	{
		if (bundleList == null)
		{
			return;
		}
		foreach (Bundle bundle in bundleList)
		{
			BundleReference reference = FindBundle(bundle);
			reference.UpdateLoad();
			reference.UpdateLink(true);
		}
	}

	/// <summary>
	/// Holds back loads and unloads until the matching EndReferenceScope; scopes nest.
	/// </summary>
	public void BeginReferenceScope(string scopeName)
	{
		m_scopes.Add(scopeName);
	}

	public void EndReferenceScope(string scopeName)
	{
		m_scopes.Remove(scopeName);
		if (m_scopes.Count == 0)
		{
			UpdateLoads();
		}
	}

	private void UpdateLoads()
	{
		foreach (BundleReference reference in m_references.Values)
		{
			reference.UpdateLoad();
		}
	}

	private void Update()
	{
		if (m_scopes.Count == 0)
		{
			UpdateLoads();
		}
		foreach (BundleReference reference in m_references.Values)
		{
			reference.UpdateLink(false);
		}
	}
}
