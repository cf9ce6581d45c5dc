using UnityEngine;

/// <summary>
/// Base for challenges that count events within one run (flips, burns, chains...). The count
/// starts again with every run; the best count is kept in the save game (so the challenge
/// prefabs read as complete too), and the challenge is complete once a run reaches
/// countRequirements.count.
/// </summary>
public abstract class Challenge_Count : Challenge
{
	[System.Serializable]
	public class CountRequirements
	{
		public int count = 1;
	}

	public CountRequirements countRequirements;

	private int m_count;

	/// <summary>
	/// The count of the current run.
	/// </summary>
	public int Count { get { return m_count; } }

	private int BestCount { get { return SaveGameManager.GetChallengeValue(name); } }

	public override float CompletionRatio { get { return Mathf.Clamp01((float)m_count / countRequirements.count); } }
	public override float BestCompletionRatio { get { return Mathf.Clamp01((float)Mathf.Max(BestCount, m_count) / countRequirements.count); } }
	public override bool IsComplete { get { return BestCount >= countRequirements.count; } }

	/// <summary>
	/// Adds to the count while the mission runs, and completes the challenge once the count
	/// reaches the requirement.
	/// </summary>
	public void IncrementCount(int count)
	{
		if (IsComplete || !Mission.Instance || !Mission.Instance.IsRunning)
			return;

		m_count += count;
		if (OnChallengeIncrement != null)
			OnChallengeIncrement(this);

		if (m_count >= countRequirements.count)
			Complete();
	}

	public void ResetCount()
	{
		m_count = 0;
	}

	protected override void OnComplete()
	{
		// Complete can also be called from outside (debug tools), so the requirement counts as met.
		m_count = Mathf.Max(m_count, countRequirements.count);
	}

	protected override void OnLoad()
	{
		m_count = 0;
	}

	protected override void OnSave()
	{
		SaveGameManager.SetChallengeValue(name, Mathf.Max(BestCount, m_count));
	}

	private void OnMissionStarted(Mission mission)
	{
		ResetCount();
	}

	/// <summary>
	/// A run that ends short of the requirement still keeps its count if it is the best.
	/// </summary>
	private void OnMissionStopped()
	{
		if (!IsComplete && m_count > BestCount)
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
