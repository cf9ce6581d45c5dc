using System;
using UnityEngine;

/// <summary>
/// A player rolled up in a snowball. It breaks, letting its rider out, when its life time runs
/// out or when it smashes into something (BreakOnCollision is told then).
/// </summary>
public class Player_Snowball : Player
{
	[Serializable]
	public class BreakSettings
	{
		public ModifiableFloat lifeTime = 8.0f;
		public GameObject breakEffect;
	}

	[Header("Break")]
	public BreakSettings breakSettings = new BreakSettings();

	public static Action<Player_Snowball> BreakOnCollision;

	private float m_lifeTimer;
	private bool m_isBroken;

	public override void StartTrick(TrickDirection direction)
	{
	}

	private void Break()
	{
		if (m_isBroken)
		{
			return;
		}
		m_isBroken = true;

		if (breakSettings.breakEffect)
		{
			Pool.Spawn(breakSettings.breakEffect, transform.position, transform.rotation);
		}

		Dismount(true, true, true);
	}

	protected override void OnCrashCollision(Actor.ContactInfo contactInfo)
	{
		if (m_isBroken)
		{
			return;
		}

		if (BreakOnCollision != null)
		{
			BreakOnCollision(this);
		}

		Break();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		m_lifeTimer = 0.0f;
		m_isBroken = false;
	}

	protected override void Update()
	{
		base.Update();

		m_lifeTimer += Time.deltaTime;

		if (m_lifeTimer >= breakSettings.lifeTime)
		{
			Break();
		}
	}
}
