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
	private float m_runBestTime;

	private float BestTime { get { return SaveGameManager.GetChallengeValue(name) / 1000.0f; } }

	public override float CompletionRatio { get { return Mathf.Clamp01(m_time / timeRequirements.time); } }
	public override float BestCompletionRatio { get { return Mathf.Clamp01(Mathf.Max(BestTime, Mathf.Max(m_runBestTime, m_time)) / timeRequirements.time); } }
	public override bool IsComplete { get { return BestTime >= timeRequirements.time; } }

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

	/// <summary>
	/// Ends the current streak; the run keeps its longest one.
	/// </summary>
	protected void ResetTime()
	{
		m_runBestTime = Mathf.Max(m_runBestTime, m_time);
		m_time = 0.0f;
	}

	protected override void OnComplete()
	{
		// Complete can also be called from outside (debug tools), so the requirement counts as met.
		m_time = Mathf.Max(m_time, timeRequirements.time);
	}

	protected override void OnLoad()
	{
		m_time = 0.0f;
		m_runBestTime = 0.0f;
	}

	protected override void OnSave()
	{
		float bestTime = Mathf.Max(BestTime, Mathf.Max(m_runBestTime, m_time));
		SaveGameManager.SetChallengeValue(name, Mathf.FloorToInt(bestTime * 1000.0f));
	}

	private void OnMissionStarted(Mission mission)
	{
		OnLoad();
	}

	/// <summary>
	/// A run that ends short of the requirement still keeps its time if it is the best.
	/// </summary>
	private void OnMissionStopped()
	{
		if (!IsComplete)
			OnSave();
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
