using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How one kind of thing is spawned on the slope: which prefabs, from what mission distance, how
/// far apart and how many at once. Modifier_SpawnParams* modifiers change this per category.
/// </summary>
public class SpawnParams : ScriptableObject
{
	public string category;
	[Tooltip("One is picked at random for each spawn")]
	public List<GameObject> prefabs = new List<GameObject>();

	[Header("Distance")]
	[Tooltip("Mission distance before which nothing is spawned")]
	public float requiredDistance;
	[Tooltip("Distance from one spawn to the next")]
	public FloatRange separation = new FloatRange(100.0f, 200.0f);
	[Tooltip("Spawns alive at once; 0 is no limit")]
	public int maxActiveSpawns;

	[Header("Placement")]
	public float terrainHeightOffset;
	public bool matchSlopeRotation = true;
}
