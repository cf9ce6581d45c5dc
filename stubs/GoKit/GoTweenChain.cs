// Stand-in for GoKit (the tweening library): tweens and delays played one after another.
using System;
using System.Collections.Generic;

/// <summary>
/// Plays its parts in order. Created paused: call play() to start it.
/// </summary>
public class GoTweenChain : AbstractGoTween
{
	private readonly List<AbstractGoTween> m_parts = new List<AbstractGoTween>();
	private int m_current;

	public GoTweenChain() : this(new GoTweenCollectionConfig())
	{
	}

	public GoTweenChain(GoTweenCollectionConfig config)
	{
		m_iterations = config.m_iterations;
		m_loopType = config.m_loopType;
		m_updateType = config.m_updateType;
		m_state = State.Paused;
		reset(false);
	}

	public GoTweenChain append(AbstractGoTween tween)
	{
		m_parts.Add(tween);
		m_duration += tween.totalDuration();
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		return append(new GoTween(null, delay, new GoTweenConfig()));
	}

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		m_onComplete = onComplete;
	}

	//---------------------------------------------------------------------------------------------
	// Stepping: the chain hands the time of its current iteration on to its parts in turn.

	private float m_clock;

	protected override void onStart()
	{
		m_current = 0;
		m_clock = 0f;
		foreach (AbstractGoTween part in m_parts)
		{
			part.reset(false);
		}
	}

	protected override void onIterationEnd()
	{
		onStart();
	}

	protected override void apply(float time, bool reversed)
	{
		// Parts always play forwards, so a ping-pong chain replays them like a restarting one.
		if (reversed)
		{
			time = m_duration - time;
		}
		// The end of an iteration finishes every part left, whatever rounding remains.
		float dt = time >= m_duration ? float.PositiveInfinity : time - m_clock;
		m_clock = time;
		while (m_current < m_parts.Count)
		{
			dt = m_parts[m_current].advance(dt);
			if (dt < 0f)
			{
				return;
			}
			m_current++;
		}
	}

	internal override void applyStart()
	{
		for (int i = m_parts.Count - 1; i >= 0; i--)
		{
			m_parts[i].applyStart();
		}
	}

	internal override bool hasTarget(object target)
	{
		return m_parts.Exists(p => p.hasTarget(target));
	}
}
