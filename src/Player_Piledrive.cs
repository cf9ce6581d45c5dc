using System;
using UnityEngine;

/// <summary>
/// A player stuck head first in the snow after a hard landing. It can't trick; after its
/// recovery time it pulls itself out as the recovered prefab.
/// </summary>
public class Player_Piledrive : Player
{
	[Serializable]
	public class RecoverySettings
	{
		public float recoveryTime = 1.5f;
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

		m_recoveryTimer -= Time.deltaTime;

		if (m_recoveryTimer <= 0.0f && recoverySettings.recoveredPrefab)
		{
			m_recoveryTimer = float.PositiveInfinity;
			Become(recoverySettings.recoveredPrefab);
		}
	}
}
