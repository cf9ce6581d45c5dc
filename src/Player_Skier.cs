using System;
using UnityEngine;

/// <summary>
/// The skier. Besides the base rules, a landing harder than hardLandingSettings.speed (along the
/// ground's normal, less the surface's soften speed) drives it head first into the snow.
/// </summary>
public class Player_Skier : Player
{
	[Serializable]
	public class HardLandingSettings
	{
		[Tooltip("Largest speed into the ground for a clean landing")]
		public ModifiableFloat speed = 40.0f;
		[Tooltip("Player the skier becomes after a hard landing")]
		public Player piledrivePrefab;
	}

	[Header("Hard Landing")]
	public HardLandingSettings hardLandingSettings = new HardLandingSettings();

	private bool IsHardLanding(Actor.ContactInfo contactInfo)
	{
		float softenSpeed = contactInfo.collisionHandler ? contactInfo.collisionHandler.normalSoftenSpeed : 0.0f;
		return contactInfo.normalSpeed - softenSpeed > hardLandingSettings.speed;
	}

	protected override bool IsSafeLanding(Actor.ContactInfo contactInfo)
	{
		return base.IsSafeLanding(contactInfo) && !IsHardLanding(contactInfo);
	}

	protected override bool CrashLanding(Actor.ContactInfo contactInfo)
	{
		if (IsHardLanding(contactInfo) && hardLandingSettings.piledrivePrefab && !IsInvulnerable)
		{
			Player piledrive = Become(hardLandingSettings.piledrivePrefab);

			if (!piledrive)
			{
				return false;
			}

			if (DamageTaken != null)
			{
				DamageTaken(this, piledrive);
			}
			return true;
		}

		return base.CrashLanding(contactInfo);
	}
}
