// Stand-in for GoKit (the tweening library): a tween of one target's properties.
using System;
using System.Collections.Generic;

/// <summary>
/// Tweens the properties a GoTweenConfig names on one target over a duration.
/// </summary>
public class GoTween : AbstractGoTween
{
	internal readonly object m_target;
	private readonly List<GoTweenProperty> m_properties;
	private readonly GoTweenUtils.EaseFunc m_easeFunc;

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
	{
		m_target = target;
		m_duration = duration;
		m_properties = config.m_properties;
		m_easeFunc = GoTweenUtils.easeFunctionForType(config.m_easeType);
		m_delay = config.m_delay;
		m_iterations = config.m_iterations;
		m_loopType = config.m_loopType;
		m_updateType = config.m_updateType;
		m_onComplete = onComplete ?? config.m_onComplete;
		m_onIterationStart = config.m_onIterationStart;
		autoRemoveOnComplete = true;
		reset(false);
	}

	protected override void onStart()
	{
		if (isTargetDestroyed)
		{
			return;
		}
		foreach (GoTweenProperty property in m_properties)
		{
			property.Begin(m_target);
		}
	}

	protected override void apply(float time, bool reversed)
	{
		if (isTargetDestroyed)
		{
			return;
		}
		float eased = m_duration > 0f ? m_easeFunc(time, 0f, 1f, m_duration) : (reversed ? 0f : 1f);
		foreach (GoTweenProperty property in m_properties)
		{
			property.Set(m_target, eased);
		}
	}

	internal override void applyStart()
	{
		if (isTargetDestroyed)
		{
			return;
		}
		foreach (GoTweenProperty property in m_properties)
		{
			if (property.m_hasBegun)
			{
				property.Set(m_target, 0f);
			}
		}
	}

	/// <summary>
	/// A destroyed engine object is left alone for the rest of the tween.
	/// </summary>
	private bool isTargetDestroyed
	{
		get { return m_target is UnityEngine.Object && !(UnityEngine.Object)m_target; }
	}

	internal override bool hasTarget(object target)
	{
		return Equals(m_target, target);
	}
}
