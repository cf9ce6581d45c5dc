using UnityEngine;

/// <summary>
/// Base for challenges that measure the mission distance covered since something last happened
/// (collecting, triggering an effect...). Subclasses clear the distance when it happens. The
/// best distance is kept in the save game, and the challenge is complete once a run covers
/// distanceRequirements.distance metres in one go.
/// </summary>
public abstract class Challenge_Distance : Challenge
{
	[System.Serializable]
	public class DistanceRequirements
	{
		public int distance = 100;
	}

	public DistanceRequirements distanceRequirements;

	private int m_startDistance;
	private int m_distance;
	private int m_runBestDistance;

	private int BestDistance { get { return SaveGameManager.GetChallengeValue(name); } }

	public override float CompletionRatio { get { return Mathf.Clamp01((float)m_distance / distanceRequirements.distance); } }
	public override float BestCompletionRatio { get { return Mathf.Clamp01((float)Mathf.Max(BestDistance, Mathf.Max(m_runBestDistance, m_distance)) / distanceRequirements.distance); } }
	public override bool IsComplete { get { return BestDistance >= distanceRequirements.distance; } }

	/// <summary>
	/// Starts measuring again from the current mission distance; the run keeps its longest
	/// stretch.
	/// </summary>
	protected void ClearDistance()
	{
		m_runBestDistance = Mathf.Max(m_runBestDistance, m_distance);
		m_distance = 0;
		m_startDistance = Mission.Instance.CurrentDistance;
	}

	protected override void OnComplete()
	{
		// Complete can also be called from outside (debug tools), so the requirement counts as met.
		m_distance = Mathf.Max(m_distance, distanceRequirements.distance);
	}

	protected override void OnLoad()
	{
		m_startDistance = 0;
		m_distance = 0;
		m_runBestDistance = 0;
	}

	protected override void OnSave()
	{
		SaveGameManager.SetChallengeValue(name, Mathf.Max(BestDistance, Mathf.Max(m_runBestDistance, m_distance)));
	}

	private void OnMissionStarted(Mission mission)
	{
		OnLoad();
	}

	/// <summary>
	/// A run that ends short of the requirement still keeps its distance if it is the best.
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

	protected override void Update()
	{
		base.Update();

		if (IsComplete || !Mission.Instance || !Mission.Instance.IsRunning)
			return;

		int distance = Mission.Instance.CurrentDistance - m_startDistance;
		if (distance > m_distance)
		{
			m_distance = distance;
			if (OnChallengeIncrement != null)
				OnChallengeIncrement(this);
		}

		if (m_distance >= distanceRequirements.distance)
			Complete();
	}
}
