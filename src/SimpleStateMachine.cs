using UnityEngine;
using System;

/// <summary>
/// A state held as an enum value, with events on entering, leaving and updating a state and the
/// time spent in the current one. Setting the current state again does nothing unless forced, so
/// a StateEntered handler may set the state it is entering. Made in field initialisers, so the
/// constructor reads no engine time; the first state counts from startup.
/// </summary>
public class SimpleStateMachine<T> where T : struct
{
	/// <summary>
	/// Raised after the state has changed, with the new state.
	/// </summary>
	public event Action<T> StateEntered;

	/// <summary>
	/// Raised before the state changes, with the state being left and the next one.
	/// </summary>
	public event Action<T, T> StateExited;

	/// <summary>
	/// Raised by UpdateState, with the state and the real and game time spent in it.
	/// </summary>
	public event Action<T, float, float> StateUpdated;

	private T m_state;
	private float m_stateStartRealTime;
	private float m_stateStartGameTime;

	public T State
	{
		get { return m_state; }
	}

	/// <summary>
	/// Unscaled seconds since the current state was entered.
	/// </summary>
	public float StateRealTime
	{
		get { return Time.realtimeSinceStartup - m_stateStartRealTime; }
	}

	/// <summary>
	/// Scaled seconds since the current state was entered.
	/// </summary>
	private float StateGameTime
	{
		get { return Time.time - m_stateStartGameTime; }
	}

	/// <summary>
	/// Changes to the given state; force re-enters the current state.
	/// </summary>
	public void SetState(T state, bool force = false)
	{
		if (!force && m_state.Equals(state))
		{
			return;
		}

		if (StateExited != null)
		{
			StateExited(m_state, state);
		}

		m_state = state;
		m_stateStartRealTime = Time.realtimeSinceStartup;
		m_stateStartGameTime = Time.time;

		if (StateEntered != null)
		{
			StateEntered(state);
		}
	}

	/// <summary>
	/// Raises StateUpdated for the current state; called by the owner every frame.
	/// </summary>
	public void UpdateState()
	{
		if (StateUpdated != null)
		{
			StateUpdated(m_state, StateRealTime, StateGameTime);
		}
	}
}
