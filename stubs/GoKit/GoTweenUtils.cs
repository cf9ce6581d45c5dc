// Stand-in for GoKit (the tweening library): the easing functions, written from Robert Penner's
// easing equations (t elapsed time, b start value, c change, d duration).
using System;

public static class GoTweenUtils
{
	public delegate float EaseFunc(float t, float b, float c, float d);

	private const float BackOvershoot = 1.70158f;

	/// <summary>
	/// Returns the easing function of an ease type.
	/// </summary>
	public static EaseFunc easeFunctionForType(GoEaseType easeType)
	{
		switch (easeType)
		{
		case GoEaseType.SineIn: return SineIn;
		case GoEaseType.SineOut: case GoEaseType.EaseOutSine: return SineOut;
		case GoEaseType.SineInOut: return SineInOut;
		case GoEaseType.QuadIn: return QuadIn;
		case GoEaseType.QuadOut: case GoEaseType.EaseOutQuad: return QuadOut;
		case GoEaseType.QuadInOut: return QuadInOut;
		case GoEaseType.CubicOut: return CubicOut;
		case GoEaseType.CubicInOut: return CubicInOut;
		case GoEaseType.QuartIn: return QuartIn;
		case GoEaseType.QuintIn: return QuintIn;
		case GoEaseType.QuintOut: return QuintOut;
		case GoEaseType.ExpoOut: return ExpoOut;
		case GoEaseType.ElasticOut: return ElasticOut;
		case GoEaseType.BackIn: return BackIn;
		case GoEaseType.BackOut: return BackOut;
		case GoEaseType.BackInOut: return BackInOut;
		case GoEaseType.Punch: return Punch;
		default: return Linear;
		}
	}

	//---------------------------------------------------------------------------------------------
	// Equations

	private static float Linear(float t, float b, float c, float d) { return c * t / d + b; }

	private static float SineIn(float t, float b, float c, float d) { return -c * (float)Math.Cos(t / d * (Math.PI / 2)) + c + b; }

	private static float SineOut(float t, float b, float c, float d) { return c * (float)Math.Sin(t / d * (Math.PI / 2)) + b; }

	private static float SineInOut(float t, float b, float c, float d) { return -c / 2 * ((float)Math.Cos(Math.PI * t / d) - 1) + b; }

	private static float QuadIn(float t, float b, float c, float d) { t /= d; return c * t * t + b; }

	private static float QuadOut(float t, float b, float c, float d) { t /= d; return -c * t * (t - 2) + b; }

	private static float QuadInOut(float t, float b, float c, float d)
	{
		t /= d / 2;
		if (t < 1)
		{
			return c / 2 * t * t + b;
		}
		t--;
		return -c / 2 * (t * (t - 2) - 1) + b;
	}

	private static float CubicOut(float t, float b, float c, float d) { t = t / d - 1; return c * (t * t * t + 1) + b; }

	private static float CubicInOut(float t, float b, float c, float d)
	{
		t /= d / 2;
		if (t < 1)
		{
			return c / 2 * t * t * t + b;
		}
		t -= 2;
		return c / 2 * (t * t * t + 2) + b;
	}

	private static float QuartIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t + b; }

	private static float QuintIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t * t + b; }

	private static float QuintOut(float t, float b, float c, float d) { t = t / d - 1; return c * (t * t * t * t * t + 1) + b; }

	private static float ExpoOut(float t, float b, float c, float d)
	{
		return t == d ? b + c : c * (-(float)Math.Pow(2, -10 * t / d) + 1) + b;
	}

	private static float ElasticOut(float t, float b, float c, float d)
	{
		if (t == 0)
		{
			return b;
		}
		t /= d;
		if (t == 1)
		{
			return b + c;
		}
		float p = d * 0.3f;
		float s = p / 4;
		return c * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b;
	}

	private static float BackIn(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * ((BackOvershoot + 1) * t - BackOvershoot) + b;
	}

	private static float BackOut(float t, float b, float c, float d)
	{
		t = t / d - 1;
		return c * (t * t * ((BackOvershoot + 1) * t + BackOvershoot) + 1) + b;
	}

	private static float BackInOut(float t, float b, float c, float d)
	{
		float s = BackOvershoot * 1.525f;
		t /= d / 2;
		if (t < 1)
		{
			return c / 2 * (t * t * ((s + 1) * t - s)) + b;
		}
		t -= 2;
		return c / 2 * (t * t * ((s + 1) * t + s) + 2) + b;
	}

	/// <summary>
	/// A decaying shake towards the change and back: starts and ends at the start value.
	/// </summary>
	private static float Punch(float t, float b, float c, float d)
	{
		if (t <= 0 || t >= d)
		{
			return b;
		}
		t /= d;
		return b + c * (float)Math.Pow(2, -10 * t) * (float)Math.Sin(t * (2 * Math.PI) / 0.3f);
	}
}
