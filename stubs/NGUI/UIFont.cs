// Stand-in for NGUI (the UI toolkit): a bitmap font asset, which can point at a replacement.
using UnityEngine;

/// <summary>
/// A font reference; labels using it draw with its replacement when one is set.
/// </summary>
public class UIFont : MonoBehaviour
{
	[SerializeField] private UIFont m_replacement;

	public UIFont replacement
	{
		get { return m_replacement; }
		set { m_replacement = value; }
	}
}
