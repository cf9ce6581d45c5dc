using UnityEngine;

public class AI_Swimmer : AI
{
	public float initialSpeedRatio = 0.5f;
	public float initialSpeedRatioDuration = 3f;
	public float closeDistance = 10f;
	public float farDistance = 100f;
	public float speedRatioWhenFar = 0.5f;

	private Actor m_actor;
	private float m_initialSpeedRatioTimer;
	private float m_speedMultiplier;

	/// <summary>
	/// Registered as a maxSpeed multiplier, so the speed scale takes effect through the physics
	/// callback.
	/// </summary>
	private void ModifyMaxSpeed(ref float val)
	{
		val = val * m_speedMultiplier;
	}

	private void Awake()
	{
		m_actor = GetComponent<Actor>();

		m_actor.basePhysics.maxSpeed.multiplyCallback += ModifyMaxSpeed;
	}

	private void OnEnable()
	{
		if(Mission.Instance)
		{
			m_initialSpeedRatioTimer = initialSpeedRatioDuration;
		}
		else
		{
			// Not in a mission? Start at regular speed.
			m_initialSpeedRatioTimer = 0f;
		}

		m_speedMultiplier = 1f;
	}

	protected override void FixedUpdate()
	{
		// The reduced starting speed applies only inside a mission.
		m_initialSpeedRatioTimer = Mathf.Max(0f, m_initialSpeedRatioTimer - Time.deltaTime);
		if(m_initialSpeedRatioTimer > 0f)
		{
			m_speedMultiplier = initialSpeedRatio;
		}
		else if(Player.Instance)
		{
			// Slow down as enemies get far away.
			float playerDistance = transform.position.x - Player.Instance.transform.position.x;
			// This value is overwritten straight away by the assignment below, so it has no
			// effect.
			float distanceMultiplier = Mathf.Clamp01((playerDistance - closeDistance) / (farDistance - closeDistance));
			m_speedMultiplier = speedRatioWhenFar * distanceMultiplier;
			
			// Adaptive speed is disabled: it had too many negative side effects.
			m_speedMultiplier = 1.0f;
		}
		else
		{
			m_speedMultiplier = 1f;
		}

		float maxFacingToWaterNormalAngle = 30f;
		// Pushes up only when in water shallower than MinHeightAboveGround, facing along the water
		// normal, and more than 30° off the surface tangent.
		if(m_actor.InWater &&
		   (m_actor.LastWaterDepth < m_actor.MinHeightAboveGround) &&
		   Vector3.Dot(transform.right, m_actor.LastWaterNormal) > 0.0f &&
		   Vector3.Angle(transform.right, GeometryUtils.RotateRight(m_actor.LastWaterNormal)) > maxFacingToWaterNormalAngle)
		{
			m_actor.LiftInput = 1.0f;
		}
		else
		{
			m_actor.LiftInput = 0.0f;
		}

		// The base is called last, after LiftInput has been set for this step.
		base.FixedUpdate();
	}
}
