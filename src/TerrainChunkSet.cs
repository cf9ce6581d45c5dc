using System;
using UnityEngine;

/// <summary>
/// The terrain chunks a location is built from. The start chunk is placed as it is, so its spline
/// in local space is the ground in world space; the other chunks follow it end to start, drawn
/// from a shuffled queue in which each appears as often as its occurances.
/// </summary>
public class TerrainChunkSet : ScriptableObject
{
	[Serializable]
	public class Chunk
	{
		public string category;
		/// <summary>
		/// The root spline is the ground; splines on children are further surfaces above it
		/// (the roofs of caves).
		/// </summary>
		public Spline prefab;
		public int occurances = 1;
		/// <summary>
		/// Mission distance before which the chunk is not placed.
		/// </summary>
		public float requiredDistance;
	}

	/// <summary>
	/// Laid first, at its own placement; its occurances and required distance are not used.
	/// </summary>
	public Chunk startChunk;
	public Chunk[] chunks;
}
