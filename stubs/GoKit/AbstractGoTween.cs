// Stand-in for GoKit (the tweening library): the common part of single tweens and chains:
// state, delay, iterations, loop type and handlers.
using System;
using System.Collections;

/// <summary>
/// A tween advanced by Go each frame while it runs.
/// </summary>
public abstract class AbstractGoTween
{
	internal enum State
	{
		Running,
		Paused,
		Complete,
		Destroyed
	}

	internal State m_state = State.Running;
	internal GoUpdateType m_updateType;

	protected float m_duration;
	protected int m_iterations = 1;
	protected GoLoopType m_loopType;
	protected float m_delay;
	protected Action<AbstractGoTween> m_onComplete;
	protected Action<AbstractGoTween> m_onIterationStart;

	private float m_delayLeft;
	private float m_elapsed;
	private int m_completedIterations;
	private bool m_started;

	/// <summary>
	/// When true, Go drops the tween once it completes.
	/// </summary>
	public bool autoRemoveOnComplete { get; set; }

	/// <summary>
	/// Iterations finished so far; read in onIterationStart it is the index of the iteration starting.
	/// </summary>
	public int completedIterations
	{
		get { return m_completedIterations; }
	}

	/// <summary>
	/// Resumes (or starts) playback.
	/// </summary>
	public void play()
	{
		m_state = State.Running;
		Go.addTween(this);
	}

	public void pause()
	{
		m_state = State.Paused;
	}

	/// <summary>
	/// Goes back to the beginning and plays.
	/// </summary>
	public void restart(bool skipDelay = true)
	{
		reset(skipDelay);
		play();
	}

	/// <summary>
	/// Goes back to the start values and pauses.
	/// </summary>
	public void rewind(bool skipDelay = true)
	{
		reset(skipDelay);
		applyStart();
		pause();
	}

	/// <summary>
	/// Stops the tween for good and removes it from Go.
	/// </summary>
	public void destroy()
	{
		m_state = State.Destroyed;
		Go.removeTween(this);
	}

	/// <summary>
	/// For StartCoroutine: ends once the tween completes or is destroyed.
	/// </summary>
	public IEnumerator waitForCompletion()
	{
		while (m_state != State.Complete && m_state != State.Destroyed)
		{
			yield return null;
		}
	}

	//---------------------------------------------------------------------------------------------
	// Stepping

	internal void reset(bool skipDelay)
	{
		m_delayLeft = skipDelay ? 0f : m_delay;
		m_elapsed = 0f;
		m_completedIterations = 0;
		m_started = false;
		if (m_state == State.Complete)
		{
			m_state = State.Running;
		}
	}

	/// <summary>
	/// Moves the tween on by dt seconds. Returns the time left over when it completes during this
	/// step, otherwise -1.
	/// </summary>
	internal float advance(float dt)
	{
		if (m_delayLeft > 0f)
		{
			m_delayLeft -= dt;
			if (m_delayLeft > 0f)
			{
				return -1f;
			}
			dt = -m_delayLeft;
			m_delayLeft = 0f;
		}
		if (!m_started)
		{
			m_started = true;
			onStart();
			if (m_onIterationStart != null)
			{
				m_onIterationStart(this);
			}
		}

		m_elapsed += dt;
		while (m_elapsed >= m_duration)
		{
			bool reversed = isReversedIteration();
			if (m_iterations >= 0 && m_completedIterations + 1 >= m_iterations)
			{
				float leftOver = m_elapsed - m_duration;
				apply(reversed ? 0f : m_duration, reversed);
				m_completedIterations++;
				m_state = State.Complete;
				if (m_onComplete != null)
				{
					m_onComplete(this);
				}
				return leftOver;
			}
			apply(reversed ? 0f : m_duration, reversed);
			m_completedIterations++;
			m_elapsed -= m_duration;
			onIterationEnd();
			if (m_onIterationStart != null)
			{
				m_onIterationStart(this);
			}
			if (m_duration <= 0f)
			{
				break;
			}
		}

		bool isReversed = isReversedIteration();
		apply(isReversed ? m_duration - m_elapsed : m_elapsed, isReversed);
		return -1f;
	}

	/// <summary>
	/// Delay plus all iterations; infinite when the tween repeats for ever.
	/// </summary>
	internal float totalDuration()
	{
		return m_iterations < 0 ? float.PositiveInfinity : m_delay + m_duration * m_iterations;
	}

	private bool isReversedIteration()
	{
		return m_loopType == GoLoopType.PingPong && (m_completedIterations % 2) == 1;
	}

	/// <summary>
	/// Called when a run begins, after the delay.
	/// </summary>
	protected abstract void onStart();

	/// <summary>
	/// Sets the tween to a time within one iteration.
	/// </summary>
	protected abstract void apply(float time, bool reversed);

	/// <summary>
	/// Sets the targets back to their start values.
	/// </summary>
	internal abstract void applyStart();

	protected virtual void onIterationEnd()
	{
	}

	/// <summary>
	/// True when the tween or one of its parts animates the target.
	/// </summary>
	internal abstract bool hasTarget(object target);
}
