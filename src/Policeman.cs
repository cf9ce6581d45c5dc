using UnityEngine;

/// <summary>
/// Rides on the police vehicle and leaps at the player. An attack winds up on the vehicle, then
/// launches him on a jump timed to meet the player where they will be; he catches whatever is
/// within his collision radius until he lands. He stays where he lands until the police resets
/// him onto the vehicle.
/// </summary>
public class Policeman : MonoBehaviour
{
	[Header("Attack")]
	[Tooltip("Seconds on the vehicle between the attack and the leap")]
	public float attackWindUpDuration = 0.3f;
	[Tooltip("Seconds the leap takes to reach the player")]
	public float leapDuration = 0.8f;
	public float gravity = -50.0f;
	public float collisionRadius = 1.5f;

	public bool IsAttacking { get; private set; }
	public bool IsAttachedToVehicle { get; private set; }
	public bool IsLaunched { get; private set; }

	public bool IsCollisionEnabled
	{
		get { return IsLaunched; }
	}

	public bool Contains(Vector3 position)
	{
		return IsCollisionEnabled && (position - transform.position).sqrMagnitude <= collisionRadius * collisionRadius;
	}

	public bool CanAttack()
	{
		return IsAttachedToVehicle && !IsAttacking;
	}

	public void Attack()
	{
		IsAttacking = true;
		m_windUpTimer = attackWindUpDuration;
	}

	/// <summary>
	/// Puts him back on the vehicle at the given local pose, ready to attack.
	/// </summary>
	public void Reset(Vector3 localPosition, Quaternion localRotation, Transform parent)
	{
		transform.parent = parent;
		transform.localPosition = localPosition;
		transform.localRotation = localRotation;

		m_velocity = Vector2.zero;
		IsAttacking = false;
		IsAttachedToVehicle = true;
		IsLaunched = false;
	}

	//--------------------------------------------------------------------------------------------
	// Private
	//--------------------------------------------------------------------------------------------

	private float m_windUpTimer;
	private Vector2 m_velocity;

	/// <summary>
	/// Leaves the vehicle on the jump that reaches the player's predicted position after
	/// leapDuration.
	/// </summary>
	private void Launch()
	{
		Transform vehicle = transform.parent;
		transform.parent = vehicle ? vehicle.parent : null;

		IsAttachedToVehicle = false;
		IsLaunched = true;

		Vector2 target = transform.position;

		if (Player.Instance)
		{
			target = (Vector2)Player.Instance.transform.position + Player.Instance.Actor.Velocity * leapDuration;
		}

		Vector2 delta = target - (Vector2)transform.position;
		m_velocity = new Vector2(delta.x / leapDuration, (delta.y - 0.5f * gravity * leapDuration * leapDuration) / leapDuration);
	}

	private void UpdateLeap(float deltaTime)
	{
		m_velocity.y += gravity * deltaTime;

		Vector3 position = transform.position + (Vector3)(m_velocity * deltaTime);

		float groundHeight = position.y;
		Vector2 groundNormal = Vector2.up;

		if (m_velocity.y < 0.0f && Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(position, ref groundHeight, ref groundNormal) && position.y <= groundHeight)
		{
			// Landed
			position.y = groundHeight;
			transform.rotation = GeometryUtils.QuaternionFromUp(groundNormal);
			m_velocity = Vector2.zero;
			IsLaunched = false;
		}

		transform.position = position;
	}

	private void OnLocationOriginChanged(Vector3 offset)
	{
		// On the vehicle he moves with it
		if (!IsAttachedToVehicle)
		{
			transform.position += offset;
		}
	}

	private void Awake()
	{
		Location.OriginChanged += OnLocationOriginChanged;
	}

	private void OnDestroy()
	{
		Location.OriginChanged -= OnLocationOriginChanged;
	}

	private void FixedUpdate()
	{
		if (Time.fixedDeltaTime == 0.0f)
		{
			return;
		}

		if (IsAttacking && IsAttachedToVehicle)
		{
			m_windUpTimer -= Time.fixedDeltaTime;

			if (m_windUpTimer <= 0.0f)
			{
				Launch();
			}
		}
		else if (IsLaunched)
		{
			UpdateLeap(Time.fixedDeltaTime);
		}
	}
}
