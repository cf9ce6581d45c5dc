using System;
using UnityEngine;

/// <summary>
/// The player's flame: ignited at a level, it burns for that level's duration and then goes out.
/// Levels are ordered, so a higher ignition replaces a lower one and a lower one is ignored
/// while a higher one burns.
/// </summary>
[Serializable]
public class FlamePowerup
{
	public enum Level
	{
		None,
		Red,
		Yellow,
		Blue,
		SuperBlue
	}

	[Serializable]
	public class Flame
	{
		public ModifiableFloat duration = 5.0f;
	}

	public Flame redFlame = new Flame();
	public Flame yellowFlame = new Flame();
	public Flame blueFlame = new Flame();
	public Flame superBlueFlame = new Flame();

	private Level m_level = Level.None;
	private float m_timeRemaining;
	private float m_duration;

	public Level IgnitionLevel
	{
		get { return m_level; }
	}

	/// <summary>
	/// Burn time left as a fraction of the current flame's duration; 0 when not ignited.
	/// </summary>
	public float FlameRatio
	{
		get { return (m_level != Level.None && m_duration > 0f) ? Mathf.Clamp01(m_timeRemaining / m_duration) : 0f; }
	}

	public Flame GetFlame(Level level)
	{
		switch (level)
		{
		case Level.Red:
			return redFlame;
		case Level.Yellow:
			return yellowFlame;
		case Level.Blue:
			return blueFlame;
		case Level.SuperBlue:
			return superBlueFlame;
		}
		return null;
	}

	/// <summary>
	/// Lights the given level, or relights the current one to its full duration. Returns false
	/// when a higher level is already burning or the level is None.
	/// </summary>
	public bool Ignite(Level level)
	{
		if (level == Level.None || level < m_level)
		{
			return false;
		}

		m_level = level;
		m_duration = GetFlame(level).duration;
		m_timeRemaining = m_duration;
		return true;
	}

	/// <summary>
	/// Takes over another flame (of a player this one replaces) with the same share of its burn
	/// time left.
	/// </summary>
	public void Continue(FlamePowerup other)
	{
		float ratio = other.FlameRatio;
		Douse();

		if (other.IgnitionLevel != Level.None)
		{
			m_level = other.IgnitionLevel;
			m_duration = GetFlame(m_level).duration;
			m_timeRemaining = ratio * m_duration;
		}
	}

	public void Douse()
	{
		m_level = Level.None;
		m_timeRemaining = 0f;
		m_duration = 0f;
	}

	/// <summary>
	/// Burns the flame down; returns true on the step it goes out.
	/// </summary>
	public bool Update(float deltaTime)
	{
		if (m_level == Level.None)
		{
			return false;
		}

		m_timeRemaining -= deltaTime;

		if (m_timeRemaining <= 0f)
		{
			Douse();
			return true;
		}
		return false;
	}
}
