using UnityEngine;
using System;

/// <summary>
/// An inspector-set box between two Vector3 corners.
/// </summary>
[Serializable]
public struct Vector3Range
{
	public Vector3 min;
	public Vector3 max;

	public Vector3Range(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
	{
		min = new Vector3(minX, minY, minZ);
		max = new Vector3(maxX, maxY, maxZ);
	}

	public Vector3Range(Vector3 min, Vector3 max)
	{
		this.min = min;
		this.max = max;
	}

	/// <summary>
	/// A random point of the box, each axis taken on its own.
	/// </summary>
	public Vector3 GetRandomValue()
	{
		return new Vector3(UnityEngine.Random.Range(min.x, max.x),
		                   UnityEngine.Random.Range(min.y, max.y),
		                   UnityEngine.Random.Range(min.z, max.z));
	}
}
