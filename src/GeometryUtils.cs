using UnityEngine;

/// <summary>
/// 2D angle and direction helpers. Angles are in degrees, counter-clockwise about Z, 0 along +X.
/// </summary>
public static class GeometryUtils
{
	/// <summary>
	/// The angle of a right (+X) direction.
	/// </summary>
	public static float RotationFromRight(Vector2 right)
	{
		return Mathf.Atan2(right.y, right.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The direction a quarter turn clockwise, e.g. the tangent pointing right along a surface
	/// with the given up normal.
	/// </summary>
	public static Vector2 RotateRight(Vector2 v)
	{
		return new Vector2(v.y, -v.x);
	}

	/// <summary>
	/// The unit direction at the given angle in the XY plane.
	/// </summary>
	public static Vector3 DirFromAngle(float angle)
	{
		float radians = angle * Mathf.Deg2Rad;
		return new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0f);
	}

	/// <summary>
	/// The same angle within -180 (inclusive) and 180 (exclusive).
	/// </summary>
	public static float NormaliseAngle180(float angle)
	{
		angle = Mathf.Repeat(angle + 180f, 360f);
		return angle - 180f;
	}

	/// <summary>
	/// The rotation about Z that turns +Y to the given up direction.
	/// </summary>
	public static Quaternion QuaternionFromUp(Vector2 up)
	{
		return Quaternion.Euler(0f, 0f, Mathf.Atan2(-up.x, up.y) * Mathf.Rad2Deg);
	}

	/// <summary>
	/// The rotation about Z that turns +X to the given right direction.
	/// </summary>
	public static Quaternion QuaternionFromRight(Vector2 right)
	{
		return Quaternion.Euler(0f, 0f, RotationFromRight(right));
	}
}
