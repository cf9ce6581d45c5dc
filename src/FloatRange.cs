using UnityEngine;
using System;

/// <summary>
/// An inspector-set span of floats. min may exceed max; values are then taken the other way.
/// </summary>
[Serializable]
public struct FloatRange
{
	public float min;
	public float max;

	public FloatRange(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	/// <summary>
	/// A random value between min and max.
	/// </summary>
	public float GetRandomValue()
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// The value at t (0 = min, 1 = max), t clamped to 0..1.
	/// </summary>
	public float GetValue(float t)
	{
		return Mathf.Lerp(min, max, t);
	}

	/// <summary>
	/// Where value lies between min (0) and max (1), clamped to 0..1.
	/// </summary>
	public float GetNormalisedValue(float value)
	{
		return Mathf.InverseLerp(min, max, value);
	}
}
