using UnityEngine;

/// <summary>
/// Replaces one prefab with another in the game.
/// </summary>
public class Item_ReplacePrefab : Item
{
	public GameObject oldPrefab;
	public GameObject newPrefab;
	public string materialName;
	public string oldTextureName;
	public string newTextureName;

	/// <summary>
	/// Overrides only forward to the base class.
	/// </summary>
	protected override void OnEnable () {
		base.OnEnable();
	}

	protected override void OnDisable () {
		base.OnDisable();
	}
}
