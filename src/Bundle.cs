using UnityEngine;

/// <summary>
/// A group of assets loaded together while anything references it (see BundleManager). Compared
/// by reference.
/// </summary>
public class Bundle : ScriptableObject
{
	[Tooltip("Resources paths of the assets in the group")]
	public string[] assetPaths = new string[0];
}
