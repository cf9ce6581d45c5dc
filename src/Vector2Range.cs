using UnityEngine;
using System;

/// <summary>
/// An inspector-set span between two Vector2 values.
/// </summary>
[Serializable]
public struct Vector2Range
{
	public Vector2 min;
	public Vector2 max;

	/// <summary>
	/// The value at t (0 = min, 1 = max), t clamped to 0..1.
	/// </summary>
	public Vector2 GetValue(float t)
	{
		return Vector2.Lerp(min, max, t);
	}
}
