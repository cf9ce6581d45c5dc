// Stand-in for GoKit (the tweening library): what a GoTween animates and how.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fluent settings of a GoTween: the properties with their end values, ease, delay, iterations and
/// handlers. A relative end value is added to the start value.
/// </summary>
public class GoTweenConfig
{
	internal readonly List<GoTweenProperty> m_properties = new List<GoTweenProperty>();
	internal GoEaseType m_easeType = GoEaseType.Linear;
	internal float m_delay;
	internal int m_iterations = 1;
	internal GoLoopType m_loopType = GoLoopType.RestartFromBeginning;
	internal GoUpdateType m_updateType = Go.defaultUpdateType;
	internal Action<AbstractGoTween> m_onComplete;
	internal Action<AbstractGoTween> m_onIterationStart;

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		return add(new GoTweenProperty.TransformVector(GoTweenProperty.TransformVector.Kind.Position, endValue, isRelative));
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return add(new GoTweenProperty.TransformVector(GoTweenProperty.TransformVector.Kind.LocalPosition, endValue, isRelative));
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return add(new GoTweenProperty.TransformVector(GoTweenProperty.TransformVector.Kind.Scale, endValue, isRelative));
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(new Vector3(endValue, endValue, endValue), isRelative);
	}

	/// <summary>
	/// Tweens the local Euler angles.
	/// </summary>
	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
	{
		return add(new GoTweenProperty.TransformVector(GoTweenProperty.TransformVector.Kind.LocalRotation, endValue, isRelative));
	}

	/// <summary>
	/// Shakes the Euler angles by up to the magnitude, less as the tween goes on, every frameMod
	/// frames, and puts them back at the end.
	/// </summary>
	public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod, bool useLocalProperties)
	{
		return add(new GoTweenProperty.Shake(shakeMagnitude, frameMod, useLocalProperties));
	}

	/// <summary>
	/// Tweens a float field or property of the target, found by name.
	/// </summary>
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		return add(new GoTweenProperty.Named(propertyName, endValue, isRelative));
	}

	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
	{
		return add(new GoTweenProperty.Named(propertyName, endValue, isRelative));
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		return add(new GoTweenProperty.Named(propertyName, endValue, isRelative));
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		m_easeType = easeType;
		return this;
	}

	/// <summary>
	/// Wait before the first iteration.
	/// </summary>
	public GoTweenConfig setDelay(float seconds)
	{
		m_delay = seconds;
		return this;
	}

	/// <summary>
	/// -1 repeats for ever.
	/// </summary>
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		m_iterations = iterations;
		m_loopType = loopType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		m_onComplete = onComplete;
		return this;
	}

	public GoTweenConfig onIterationStart(Action<AbstractGoTween> onIterationStart)
	{
		m_onIterationStart = onIterationStart;
		return this;
	}

	private GoTweenConfig add(GoTweenProperty property)
	{
		m_properties.Add(property);
		return this;
	}
}
