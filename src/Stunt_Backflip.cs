using System;
using UnityEngine;

/// <summary>
/// Counts the full turns backwards (counterclockwise) the player makes in one jump and scores
/// them on a clean landing, by the descriptor for that many flips (the last one for more).
/// OnBackflipLanded is told the count and the player's category.
/// </summary>
public class Stunt_Backflip : Stunt
{
	[Serializable]
	public class BackflipDescriptor
	{
		public string description = "Backflip!";
		public int score = 250;
	}

	public BackflipDescriptor[] descriptors;
	[Tooltip("Degrees a turn may fall short of 360 and still count")]
	public float angleTolerance = 45.0f;

	public static Action<int, string> OnBackflipLanded;

	private Player m_player;
	private float m_lastAngle;
	private float m_turnedAngle;

	private void Track(Player player)
	{
		m_player = player;
		m_lastAngle = player.transform.eulerAngles.z;
		m_turnedAngle = 0.0f;
	}

	private void Sample()
	{
		float angle = m_player.transform.eulerAngles.z;
		m_turnedAngle += Mathf.DeltaAngle(m_lastAngle, angle);
		m_lastAngle = angle;
	}

	private void OnLeftGround(Player player)
	{
		Track(player);
	}

	private void OnLanded(Player player)
	{
		if (player != m_player)
		{
			m_player = null;
			return;
		}

		Sample();
		m_player = null;

		int count = Mathf.FloorToInt((m_turnedAngle + angleTolerance) / 360.0f);
		if (count <= 0)
		{
			return;
		}

		if (descriptors.Length > 0)
		{
			BackflipDescriptor descriptor = descriptors[Mathf.Min(count, descriptors.Length) - 1];
			Manager.AddScore(descriptor.score, descriptor.description, count, player.IgnitionLevel != FlamePowerup.Level.None);
		}

		if (OnBackflipLanded != null)
		{
			OnBackflipLanded(count, player.Category);
		}
	}

	private void FixedUpdate()
	{
		if (m_player)
		{
			Sample();
		}
	}

	public override void OnReset()
	{
		m_player = null;
	}

	protected override void OnEnable()
	{
		m_player = null;
		Player.LeftGround += OnLeftGround;
		Player.Landed += OnLanded;
	}

	protected override void OnDisable()
	{
		Player.LeftGround -= OnLeftGround;
		Player.Landed -= OnLanded;
	}
}
