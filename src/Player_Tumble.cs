using System;
using UnityEngine;

/// <summary>
/// A crashed player tumbling down the slope. It can't trick; after its recovery time on the
/// ground it gets back up as the recovered prefab.
/// </summary>
public class Player_Tumble : Player
{
	[Serializable]
	public class RecoverySettings
	{
		public float recoveryTime = 2.0f;
		public Player recoveredPrefab;
	}

	[Header("Recovery")]
	public RecoverySettings recoverySettings = new RecoverySettings();

	private float m_recoveryTimer;

	public void AddRecoveryTime(float time)
	{
		m_recoveryTimer += time;
	}

	public override void StartTrick(TrickDirection direction)
	{
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		m_recoveryTimer = recoverySettings.recoveryTime;
	}

	protected override void Update()
	{
		base.Update();

		if (Actor && Actor.OnGround)
		{
			m_recoveryTimer -= Time.deltaTime;

			if (m_recoveryTimer <= 0.0f && recoverySettings.recoveredPrefab)
			{
				m_recoveryTimer = float.PositiveInfinity;
				Become(recoverySettings.recoveredPrefab);
			}
		}
	}
}
