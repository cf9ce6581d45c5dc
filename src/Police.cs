using UnityEngine;

public class Police : Threat
{
	[System.Serializable]
	public class VehicleStage
	{
        public GameObject prefab;
        public float distance = 5000;
        public float gravity = 30;
		public Vector3 standPosition = new Vector3(1.6f, 1.2f);
	}

	// Preferences

	public VehicleStage[] vehicles;
    public Policeman policemanPrefab;

	[SerializeField] public float closeSpeed = 15.0f;
	[SerializeField] public float farSpeed = 30.0f;
	[SerializeField] public float farDistance = 100.0f;
	[SerializeField] public float attackPlayerDistance = 6.0f;
	[SerializeField] public float forgetPlayerDistance = 16.0f;
	[SerializeField] public float slowDistance = 8.0f;
	[SerializeField] public float stopDistance = 3.0f;
	
	[System.Serializable]
    public class DistanceModifier
    {
        public float distance = 5000.0f;
        public float farSpeedIncrease = 5.0f;
        public float closeSpeedIncrease = 5.0f;
    }
    public DistanceModifier[] distanceModifiers;

	// Privates

	private GameObject m_vehicle = null;
    private Policeman m_policeman = null;
    private Vector3 m_velocity;
	private float m_currentSpeed = 0.0f;
    private int m_vehicleStage = 0;
    private int m_distanceModifierIndex = 0;
    private float m_previousDistance = 0.0f;
    private float m_previousCloseSpeed = 0.0f;
    private float m_previousFarSpeed = 0.0f;
	private float m_timeSincePlayerDead = 0.0f;

	/// <summary>
	/// Treated as inside when the position is on the policeman or anywhere at or behind the vehicle
	/// in x.
	/// </summary>
	public override bool Contains(Vector3 position)
	{
        if (m_policeman.Contains(position))
        {
            return true;
        }
        else if (position.x <= transform.position.x)
        {
            return true;
        }
		return false;
	}

    private void UpdateVehicleType()
    {
    }

    /// <summary>
    /// Speeds rise piecewise with run distance. Each modifier spans its own distance; when one is
    /// overrun, its full increase is banked into the previous speeds and the overrun carries into
    /// the next.
    /// </summary>
    private void UpdateDistanceModifiers()
    {
        float currentDistance = Mission.Instance.CurrentDistance;

        float totalDistance = currentDistance - m_previousDistance;

        // The array must not be empty, since index 0 is always read.
        if (totalDistance > distanceModifiers[m_distanceModifierIndex].distance)
        {
            if (m_distanceModifierIndex < distanceModifiers.Length - 1)
            {
                DistanceModifier distanceModifier = distanceModifiers[m_distanceModifierIndex];

                float overranDistance = totalDistance - distanceModifier.distance;

                // Keeps the leftover. Covering 5200 against a 5000 span makes the next segment
                // start 200 in.
                m_previousDistance = currentDistance - overranDistance;

                m_previousFarSpeed = m_previousFarSpeed + distanceModifier.farSpeedIncrease;
                m_previousCloseSpeed = m_previousCloseSpeed + distanceModifier.closeSpeedIncrease;

                m_distanceModifierIndex++;
            }
            else
            {
                // The last modifier caps at its full increase rather than growing forever.
                totalDistance = distanceModifiers[m_distanceModifierIndex].distance;
            }
        }

        DistanceModifier newDistanceModifier = distanceModifiers[m_distanceModifierIndex];
        // Fraction through the current segment, 0 to 1. At 2500 of 5000 with a +5 increase,
        // farSpeed is base plus 2.5.
        float currentSpeedChange = Mathf.Clamp01(totalDistance / newDistanceModifier.distance);

        farSpeed = m_previousFarSpeed + (currentSpeedChange * newDistanceModifier.farSpeedIncrease);
        closeSpeed = m_previousCloseSpeed + (currentSpeedChange * newDistanceModifier.closeSpeedIncrease);
    }

    private bool CanAttack()
    {
        return m_policeman.CanAttack();
    }

    private void UpdatePoliceman()
    {
        if (Player.Instance && m_policeman)
        {
            float distance = (Player.Instance.transform.position.x - transform.position.x);

            // Attack takes priority over the forget and fall-behind checks.
            if (distance < attackPlayerDistance && CanAttack())
            {
                m_policeman.Attack();
            }
            else if (m_policeman.IsAttacking && m_policeman.IsAttachedToVehicle && distance > forgetPlayerDistance)
            {
                ResetPoliceman();
            }
            else if (m_policeman.IsAttacking)
            {
                // Fallen behind the vehicle?
                if (m_policeman.transform.position.x < transform.position.x - 5.0f)
                {
                    ResetPoliceman();
                }
            }
        }
    }

	private void UpdateMovement()
	{
		// Calculate speed based on player distance

		float distance = 1000.0f;
		if (Player.Instance)
		{
			distance = (Player.Instance.transform.position.x - transform.position.x);
			
			// Linear blend: at 50 units with farDistance 100, the speed is midway between close
			// and far.
			float easeFactor = Mathf.Clamp01(distance / farDistance);

			m_currentSpeed = Mathf.Lerp(closeSpeed, farSpeed, easeFactor);

            // Stop when close to the player (although policeman may still launch off-screen), this is disguised by a slow-down, next to it
            float slowToken = slowDistance - stopDistance;
            // With slow 8 and stop 3, a gap of 5.5 gives half speed; 3 or less gives zero.
            float slowFactor = Mathf.Clamp01((distance - stopDistance) / slowToken);

            m_currentSpeed *= slowFactor;
		}
		else
		{
			// After the player dies, speed rises from close to far over 5 s.
			m_timeSincePlayerDead += Time.deltaTime;

			// Like original, accelerate!
			float violenceDuration = 5.0f;

			float violenceFactor = Mathf.Min(1.0f, m_timeSincePlayerDead / violenceDuration);

			m_currentSpeed = Mathf.Lerp(closeSpeed, farSpeed, violenceFactor);
		}

        // Slow down while the policeman is launched
        if (m_policeman.IsLaunched)
        {
            m_currentSpeed *= 0.75f;
        }

        // Static physics adjustment...
        m_velocity.y -= vehicles[m_vehicleStage].gravity * Time.fixedDeltaTime;
		m_velocity.x = m_currentSpeed;
		
		// Generate theoretical next position
		Vector3 position = transform.position;

		position = position + (m_velocity * Time.fixedDeltaTime);

		// Apply normal
		float height = 0.0f;
		Vector2 slopeNormal = Vector2.up;
		Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(position, ref height, ref slopeNormal);

		// Ground contact halves the downward velocity rather than zeroing it, so y velocity keeps
		// accumulating.
		if (position.y <= height)
		{
			// Colliding
			position.y = height;

			// Bounce, if you like...
			m_velocity.y *= 0.5f;

			// Ground normal
			transform.rotation = GeometryUtils.QuaternionFromUp(slopeNormal);
		}

		if (distance < stopDistance && Player.Instance)
		{
			// Eases toward a spot stopDistance behind the player instead of overlapping the
			// player.
			position.x = Mathf.Lerp(transform.position.x, Player.Instance.transform.position.x - stopDistance, 0.8f);
		}
		
		// Modify
		transform.position = position;
	}

    private void ResetPoliceman()
    {
        // Falls back to a fixed stand position when the stage index is out of range.
        Vector3 standPosition = m_vehicleStage < vehicles.Length ? vehicles[m_vehicleStage].standPosition : new Vector3(1.4f, 2.0f);

        m_policeman.Reset(standPosition, Quaternion.identity, transform);
    }

    private void UpdateAudio()
    {
    }

	protected override void Awake()
	{
		base.Awake();
		
		// Registers this as the single active threat.
		Threat.Instance = this;
	}

	private void Start()
	{
        // Reset the current modifier indexes
        m_distanceModifierIndex = 0;
        m_previousDistance = 0;
        // Sets the starting speeds that the distance modifiers build on.
        m_previousCloseSpeed = closeSpeed;
        m_previousFarSpeed = farSpeed;

        // Create car vehicle...
        m_vehicleStage = 0;

        // With no vehicle stages, UpdateMovement would still index vehicles[0] and fail.
        if (vehicles.Length > 0)
        {
			m_vehicle = TransformUtils.Instantiate(vehicles[m_vehicleStage].prefab, transform, true, false);
		}

		// The policeman is used without null checks in Contains, CanAttack and UpdateMovement, so
		// a prefab is required.
		if (policemanPrefab)
		{
			m_policeman = TransformUtils.Instantiate(policemanPrefab, transform, true, false);
		}
		
		// Initial positioning
		Vector3 position = transform.position;
		
		float height = position.y;
        Vector2 slopeNormal = Vector2.up;
        Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(position, ref height, ref slopeNormal);
		
		transform.position = position;
		transform.rotation = GeometryUtils.QuaternionFromUp(slopeNormal);

        ResetPoliceman();
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (m_vehicle)
		{
			GameObject.Destroy(m_vehicle.gameObject);
		}

		if (m_policeman)
		{
			GameObject.Destroy(m_policeman.gameObject);
		}
	}
	
	private void FixedUpdate()
	{
        if (Time.fixedDeltaTime == 0.0f)
        {
            // Game is paused, don't flicker when the position is being adjusted between policeman, ground, and back again...
            return;
        }

        UpdateVehicleType();
        // Speeds are refreshed before movement so this step uses them.
        UpdateDistanceModifiers();

		UpdateMovement();
        UpdatePoliceman();

        UpdateAudio();
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawLine(transform.position, transform.position + new Vector3(0.0f, 25.0f, 0.0f));

		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(transform.position, stopDistance);

		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, slowDistance);

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, attackPlayerDistance);

		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, forgetPlayerDistance);

		
		if (m_policeman)
		{
			Gizmos.color = m_policeman.IsCollisionEnabled ? Color.red : (m_policeman.IsAttacking ? Color.yellow : Color.black);
			Gizmos.DrawWireSphere(m_policeman.transform.position, m_policeman.collisionRadius);
		}
	}
}
