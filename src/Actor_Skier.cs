using System;
using UnityEngine;

/// <summary>
/// An actor that skis: it accelerates down the slope, jumps on the first press of lift input
/// while on the ground, and in the air turns with the lift input while lateral drag bends its
/// path towards where it faces (a glide). Skiers, mounts, vehicles and flying animals use it.
/// </summary>
public class Actor_Skier : Actor
{
	[Serializable]
	public class GroundPhysics
	{
		public ModifiableFloat acceleration = 20.0f;
		public float suction = 20.0f;
	}

	[Serializable]
	public class AirPhysics
	{
		[Tooltip("Drag on the velocity across the facing direction, from slow to max speed")]
		public ModifiableFloat minLateralDrag = 0.0f;
		public ModifiableFloat maxLateralDrag = 0.0f;
		[Tooltip("Degrees per second turned under full lift input, from slow to max speed")]
		public ModifiableFloat minInputRotationSpeed = 180.0f;
		public ModifiableFloat maxInputRotationSpeed = 360.0f;
	}

	public ModelRenderer model;

	[Header("Ground")]
	public GroundPhysics groundPhysics = new GroundPhysics();

	[Header("Air")]
	public AirPhysics airPhysics = new AirPhysics();

	[Header("Jump")]
	public ModifiableFloat minJumpImpulse = 10.0f;
	public ModifiableFloat maxJumpImpulse = 20.0f;

	private bool m_jumpQueued;

	/// <summary>
	/// Only the rising edge of positive input on the ground queues a jump, so holding it does not
	/// jump again on landing.
	/// </summary>
	public override float LiftInput
	{
		get
		{
			return base.LiftInput;
		}
		set
		{
			if (value > 0.0f && base.LiftInput <= 0.0f && OnGround)
			{
				m_jumpQueued = true;
			}
			base.LiftInput = value;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		m_jumpQueued = false;
	}

	protected override void OnUpdateMovement()
	{
		base.OnUpdateMovement();

		float deltaTime = Time.deltaTime;
		float maxSpeed = basePhysics.maxSpeed;
		// 0 at rest, 1 at max speed; moving backwards counts as rest.
		float speedRatio = Mathf.Clamp01(Vector2.Dot(transform.right, Velocity) / Mathf.Max(maxSpeed, 0.01f));

		if (OnGround)
		{
			CurrentGroundSuction = (m_jumpQueued || LiftInput > 0.0f) ? 0.0f : groundPhysics.suction;

			if (m_jumpQueued)
			{
				m_jumpQueued = false;

				ApplyJumpImpulse(LastGroundContactNormal * Mathf.Lerp(minJumpImpulse, maxJumpImpulse, speedRatio));

				if (ActorJumped != null)
				{
					ActorJumped(this);
				}
			}

			// Accelerate along the ground up to max speed, never overshooting it.
			Vector2 right = GeometryUtils.RotateRight(LastGroundContactNormal);
			float groundSpeed = Vector2.Dot(right, Velocity);
			if (groundSpeed < maxSpeed)
			{
				Velocity += right * Mathf.Min(maxSpeed - groundSpeed, groundPhysics.acceleration * deltaTime);
			}
		}
		else
		{
			m_jumpQueued = false;

			// Positive input turns counterclockwise (nose up, backwards over), negative the other
			// way.
			if (LiftInput != 0.0f)
			{
				float rotationSpeed = Mathf.Lerp(airPhysics.minInputRotationSpeed, airPhysics.maxInputRotationSpeed, speedRatio);
				transform.rotation *= Quaternion.AngleAxis(rotationSpeed * LiftInput * deltaTime, Vector3.forward);
			}

			// Lateral drag removes the velocity across the facing direction.
			float lateralDrag = Mathf.Lerp(airPhysics.minLateralDrag, airPhysics.maxLateralDrag, speedRatio);
			PhysicsManager physics = Singleton<PhysicsManager>.Instance;
			if (physics)
			{
				lateralDrag *= physics.LateralDragMultiplier;
			}

			Vector2 up = transform.up;
			float lateralSpeed = Vector2.Dot(Velocity, up);
			Velocity -= up * lateralSpeed * Mathf.Clamp01(lateralDrag * deltaTime);
		}
	}
}
