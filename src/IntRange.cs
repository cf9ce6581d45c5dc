using UnityEngine;
using System;

/// <summary>
/// An inspector-set span of ints.
/// </summary>
[Serializable]
public struct IntRange
{
	public int min;
	public int max;

	public IntRange(int min, int max)
	{
		this.min = min;
		this.max = max;
	}

	/// <summary>
	/// Where value lies between min (0) and max (1), clamped to 0..1.
	/// </summary>
	public float GetNormalisedValue(int value)
	{
		return Mathf.InverseLerp(min, max, value);
	}
}
