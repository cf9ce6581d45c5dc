using UnityEngine;

/// <summary>
/// Base for challenges that time something within one run (going without hitting a hazard,
/// staying on foot...). Subclasses add time each frame and reset it when the streak breaks. The
/// best time is kept in the save game, in milliseconds, and the challenge is complete once a
/// run reaches timeRequirements.time seconds.
/// </summary>
public abstract class Challenge_Time : Challenge
{
	[System.Serializable]
	public class TimeRequirements
	{
		public float time = 10.0f;
	}

	public TimeRequirements timeRequirements;

	private float m_time;
	private float m_bestTime;

	public override float CompletionRatio { get { return Mathf.Clamp01(m_time / timeRequirements.time); } }
	public override float BestCompletionRatio { get { return Mathf.Clamp01(Mathf.Max(m_bestTime, m_time) / timeRequirements.time); } }
	public override bool IsComplete { get { return m_bestTime >= timeRequirements.time; } }

	/// <summary>
	/// Adds time while the mission runs, and completes the challenge once it reaches the
	/// requirement.
	/// </summary>
	protected void Increment(float dt)
	{
		if (IsComplete || !Mission.Instance || !Mission.Instance.IsRunning)
			return;

		m_time += dt;
		if (OnChallengeIncrement != null)
			OnChallengeIncrement(this);

		if (m_time >= timeRequirements.time)
			Complete();
	}

	protected void ResetTime()
	{
		m_bestTime = Mathf.Max(m_bestTime, m_time);
		m_time = 0.0f;
	}

	protected override void OnComplete()
	{
		// Complete can also be called from outside (debug tools), so the requirement counts as met.
		m_bestTime = Mathf.Max(m_bestTime, Mathf.Max(m_time, timeRequirements.time));
	}

	protected override void OnLoad()
	{
		m_bestTime = SaveGameManager.GetChallengeValue(name) / 1000.0f;
	}

	protected override void OnSave()
	{
		SaveGameManager.SetChallengeValue(name, Mathf.FloorToInt(m_bestTime * 1000.0f));
	}

	private void OnMissionStarted(Mission mission)
	{
		m_time = 0.0f;
	}

	/// <summary>
	/// A run that ends short of the requirement still keeps its time if it is the best.
	/// </summary>
	private void OnMissionStopped()
	{
		if (!IsComplete)
		{
			ResetTime();
			OnSave();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Mission.MissionStarted += OnMissionStarted;
		Mission.Stopped += OnMissionStopped;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Mission.MissionStarted -= OnMissionStarted;
		Mission.Stopped -= OnMissionStopped;
	}
}
