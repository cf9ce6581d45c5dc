using UnityEngine;

/// <summary>
/// Easing helpers over GoKit's ease curves, for code that drives a value by its own clock instead
/// of through a tween.
/// </summary>
public static class MathUtils
{
	/// <summary>
	/// The eased 0..1 ratio after time t of duration; t is clamped to the duration, so the ratio
	/// holds at its end value once the duration has passed. A duration of zero counts as done.
	/// </summary>
	public static float GetEaseRatio(GoEaseType easeType, float t, float duration)
	{
		if (duration <= 0f)
		{
			return 1f;
		}

		GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(easeType);
		return easeFunc(Mathf.Clamp(t, 0f, duration), 0f, 1f, duration);
	}

	/// <summary>
	/// The value between from and to after time t of duration. Curves that overshoot (back,
	/// elastic) may leave the span.
	/// </summary>
	public static float Ease(float from, float to, GoEaseType easeType, float t, float duration)
	{
		return Mathf.LerpUnclamped(from, to, GetEaseRatio(easeType, t, duration));
	}

	public static Vector3 Ease(Vector3 from, Vector3 to, GoEaseType easeType, float t, float duration)
	{
		return Vector3.LerpUnclamped(from, to, GetEaseRatio(easeType, t, duration));
	}

	/// <summary>
	/// The value between from and to at a 0..1 ratio of the curve.
	/// </summary>
	public static float Ease(float from, float to, GoEaseType easeType, float ratio)
	{
		return Ease(from, to, easeType, ratio, 1f);
	}
}
