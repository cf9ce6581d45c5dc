using UnityEngine;

/// <summary>
/// Keeps a flyer away from terrain by casting a ceiling ray and a ground ray each physics step and
/// easing LiftInput toward a target.
/// </summary>
public class AI_Flyer : AI
{
	public LayerMask whiskerLayerMask;

	public float ceilingWhiskerAngle = 30f;
	public float ceilingWhiskerLength = 20f;
	public float ceilingWhiskerMaxCompression = 0.3f;
	public float groundWhiskerAngle = -30f;
	public float groundWhiskerLength = 20f;
	public float groundWhiskerMaxCompression = 0.3f;
	public float increaseLiftInputDuration = 0.2f;
	public float decreaseLiftInputDuration = 0.2f;

	public float randomTakeOffInterval = 2f;
	public float randomTakeOffChance = 0.3f;
	public FloatRange randomTakeOffStrength = new FloatRange(0.1f, 0.3f);
	public FloatRange randomTakeOffDuration = new FloatRange(0.3f, 0.6f);

	public FloatRange facingAngleRange = new FloatRange(-75f, 60f);

	private const int MaxWhiskerRaycastResultCount = 1; // Don't need multiple results with them tilted per frame..

	private Actor m_actor;
	private Whisker m_ceilingWhisker = new Whisker();
	private Whisker m_groundWhisker = new Whisker();
	private float m_targetLiftInput;
	private float m_takeOffStrength;
	private float m_takeOffDuration;
	private float m_takeOffCheckTimer;

	private class Whisker
	{
		public Vector2 direction;
		public int hitCount;
		public RaycastHit2D[] results;
	}

	/// <summary>
	/// Angles are in degrees counterclockwise from world right. Only the first hit is stored
	/// because results has length 1.
	/// </summary>
	private void RaycastWhisker(Whisker whisker, Vector2 origin, float angleFromRight, float length)
	{
		float angleInRad = angleFromRight * Mathf.Deg2Rad;
		whisker.direction = new Vector2(Mathf.Cos(angleInRad), Mathf.Sin(angleInRad));
		whisker.hitCount = Physics2D.RaycastNonAlloc(origin, whisker.direction, whisker.results, length, whiskerLayerMask.value);
	}

	private void AvoidTerrain(float deltaTime)
	{
		Terrain terrain = Singleton<Terrain>.Instance;
		// Nothing is avoided while no Terrain singleton exists; LiftInput stays at its current
		// value.
		if(!terrain)
			return;

		bool flattenSlope = false;

		float rotation = GeometryUtils.RotationFromRight(transform.right);

		RaycastWhisker(m_ceilingWhisker, transform.position, rotation + ceilingWhiskerAngle, ceilingWhiskerLength);
		RaycastWhisker(m_groundWhisker, transform.position, rotation + groundWhiskerAngle, groundWhiskerLength);

		if(m_groundWhisker.hitCount > 0)
		{
			float ceilingCompression = 0f;
			if(m_ceilingWhisker.hitCount > 0)
			{
				// Compression goes from 0 to 1. For example, with MaxCompression 0.3, a hit at
				// fraction 0.85 gives 0.15/0.3 = 0.5, and any fraction of 0.7 or below gives 1.
				ceilingCompression = Mathf.Clamp01((1f - m_ceilingWhisker.results[0].fraction) / ceilingWhiskerMaxCompression);
			}

			float groundCompression = Mathf.Clamp01((1f - m_groundWhisker.results[0].fraction) / groundWhiskerMaxCompression);

			float distanceFromCenter = Mathf.Clamp01(groundCompression - ceilingCompression);
			// Squaring gives a gentle response to small differences. For example, 0.5 becomes 0.25
			// lift.
			m_targetLiftInput = distanceFromCenter * distanceFromCenter;
		}
		else if(m_ceilingWhisker.hitCount > 0)
		{
			m_targetLiftInput = 0f;
			// With only the ceiling touched, lift drops to zero at once instead of ramping down.
			flattenSlope = true;
		}
		else
		{
			m_targetLiftInput = 0f;
		}

		// Random take off when not near anything.
		m_takeOffCheckTimer -= deltaTime;
		if(m_takeOffCheckTimer <= 0f)
		{
			// A take-off can only start when ground is in reach and the ceiling is clear. It is
			// re-rolled every randomTakeOffInterval seconds.
			if(m_groundWhisker.hitCount > 0 && m_ceilingWhisker.hitCount <= 0 && Random.value <= randomTakeOffChance)
			{
				m_takeOffStrength = randomTakeOffStrength.GetRandomValue();
				m_takeOffDuration = randomTakeOffDuration.GetRandomValue();
			}
			else
			{
				m_takeOffStrength = 0f;
				m_takeOffDuration = 0f;
			}

			m_takeOffCheckTimer = randomTakeOffInterval;
		}

		if(m_takeOffDuration > 0f)
		{
			m_takeOffDuration = Mathf.Max(0f, m_takeOffDuration - deltaTime);
			// During a take-off, lift is raised to at least the take-off strength.
			m_targetLiftInput = Mathf.Max(m_targetLiftInput, m_takeOffStrength);
		}

		// Dont look STRAIGHT UP or DOWN
		if(rotation > facingAngleRange.max)
		{
			m_targetLiftInput = 0f;
			flattenSlope = true;
			m_actor.Rotation = facingAngleRange.max;
		}
		else if(rotation < facingAngleRange.min)
		{
			m_targetLiftInput = Mathf.Max(m_targetLiftInput, 0.5f);
			flattenSlope = true;
			m_actor.Rotation = facingAngleRange.min;
		}

		if(flattenSlope)
		{
			m_actor.LiftInput = m_targetLiftInput;
		}
		else if(m_actor.LiftInput < m_targetLiftInput)
		{
			// The ramp rate is 1/duration per second. For example, with 0.2 s, lift goes from 0 to
			// 1 in 0.2 s.
			m_actor.LiftInput = Mathf.Min(m_actor.LiftInput + (deltaTime / increaseLiftInputDuration), m_targetLiftInput);
		}
		else if(m_actor.LiftInput > m_targetLiftInput)
		{
			m_actor.LiftInput = Mathf.Max(m_actor.LiftInput - (deltaTime / decreaseLiftInputDuration), m_targetLiftInput);
		}
	}

	private void Awake()
	{
		m_actor = GetComponent<Actor>();

		m_ceilingWhisker.results = new RaycastHit2D[MaxWhiskerRaycastResultCount];
		m_groundWhisker.results = new RaycastHit2D[MaxWhiskerRaycastResultCount];
	}

	private void OnEnable()
	{
		m_targetLiftInput = 0f;
		m_takeOffStrength = 0f;
		m_takeOffCheckTimer = 0f;
	}

	/// <summary>
	/// Time.deltaTime called inside FixedUpdate returns the fixed timestep.
	/// </summary>
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		AvoidTerrain(Time.deltaTime);
	}

	/// <summary>
	/// Draws the whisker rays, their hit points, and bars for the target lift (green) and the
	/// current lift.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		float rotation = GeometryUtils.RotationFromRight(transform.right);
		float ceilingWhiskerAngle = (rotation + this.ceilingWhiskerAngle) * Mathf.Deg2Rad;
		float groundWhiskerAngle = (rotation + this.groundWhiskerAngle) * Mathf.Deg2Rad;
		Vector2 ceilingWhiskerDirection = new Vector2(Mathf.Cos(ceilingWhiskerAngle), Mathf.Sin(ceilingWhiskerAngle));
		Gizmos.DrawLine(transform.position, transform.position + (Vector3)ceilingWhiskerDirection * this.ceilingWhiskerLength);
		Vector2 groundWhiskerDirection = new Vector2(Mathf.Cos(groundWhiskerAngle), Mathf.Sin(groundWhiskerAngle));
		Gizmos.DrawLine(transform.position, transform.position + (Vector3)groundWhiskerDirection * this.groundWhiskerLength);

		if(m_ceilingWhisker != null && m_groundWhisker != null)
		{
			for(int i = 0; i < m_ceilingWhisker.hitCount; ++i)
			{
				Gizmos.DrawWireSphere(m_ceilingWhisker.results[i].point, 0.5f);
			}

			for(int i = 0; i < m_groundWhisker.hitCount; ++i)
			{
				Gizmos.DrawWireSphere(m_groundWhisker.results[i].point, 0.5f);
			}
		}

		if(m_actor != null)
		{
			Vector3 displayOffset = new Vector3(0f, 2.5f);
			Vector3 displayDir = new Vector3(0f, 2.0f);
			Gizmos.color = m_takeOffDuration > 0f ? Color.yellow : Color.blue;
			Gizmos.DrawLine(transform.position + displayOffset, transform.position + displayOffset + displayDir);
			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position + displayOffset + displayDir * m_targetLiftInput, transform.position + displayOffset + displayDir * m_targetLiftInput + new Vector3(0.8f, 0f));
			Gizmos.color = m_takeOffDuration > 0f ? Color.yellow : Color.blue;
			Gizmos.DrawLine(transform.position + displayOffset + displayDir * m_actor.LiftInput, transform.position + displayOffset + displayDir * m_actor.LiftInput + new Vector3(0.8f, 0f));
		}
	}
}
