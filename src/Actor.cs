using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A 2D body the game moves itself each fixed step: gravity, the speed cap, ground and obstacle
/// contacts (with the CollisionHandler of what it touches), water and burning. Subclasses add
/// their own forces in OnUpdateMovement and their looks in OnUpdateVisuals.
/// </summary>
public class Actor : MonoBehaviour
{
	/// <summary>
	/// One contact with a surface. normalSpeed is the speed into the surface along its normal.
	/// </summary>
	public struct ContactInfo
	{
		public float normalSpeed;
		public Vector2 normal;
		public Vector3 position;
		public CollisionHandler collisionHandler;
	}

	[Serializable]
	public class BasePhysics
	{
		public ModifiableFloat maxSpeed = 30.0f;
		public ModifiableFloat gravityScale = 1.0f;
		[Tooltip("Distance the actor's position keeps above the ground it stands on")]
		public float minHeightAboveGround = 0.5f;
		[Tooltip("Height of a step the actor walks onto rather than running into")]
		public float stepHeight = 0.5f;
		[Tooltip("Layers of the objects the actor stands on and runs into")]
		public LayerMask collisionLayerMask = -1;
		public bool alignToGround = true;
		[Tooltip("Upward acceleration when fully under water")]
		public float buoyancy = 80.0f;
		public float waterDrag = 2.0f;
		[Tooltip("Breakable categories broken by a touch alone, at or beyond the angle threshold")]
		public List<string> breakOnTouchCategories = new List<string>();
		public float breakOnTouchNormalAngleThreshold = 0.0f;
		[Tooltip("Breakable categories destroyed (not just passed through) when broken")]
		public List<string> destroyOnBreakCategories = new List<string>();
	}

	[Serializable]
	public class BurnSettings
	{
		public ModifiableBool immuneToBurn = false;
		public float duration = 3.0f;
		[Tooltip("Optional object shown while burning")]
		public GameObject burnEffect;
	}

	[Header("Physics")]
	public BasePhysics basePhysics = new BasePhysics();

	[Header("Burning")]
	public BurnSettings burnSettings = new BurnSettings();

	[Header("Surface effects")]
	[Tooltip("Plays the move sound of the surface; needed with a SurfaceEffectSet on this object")]
	public AudioSource surfaceAudio;
	public Transform moveEffectsTransform;
	public Transform hoverEffectsTransform;

	/// <summary>
	/// Invoked by subclasses when they jump.
	/// </summary>
	[NonSerialized]
	public Action<Actor> ActorJumped;
	[NonSerialized]
	public Action<Actor, ContactInfo> ActorLanded;
	[NonSerialized]
	public Action<Actor> ActorLeftGround;
	/// <summary>
	/// A solid contact began with a surface or an obstacle.
	/// </summary>
	[NonSerialized]
	public Action<Actor, ContactInfo> ActorCollided;
	/// <summary>
	/// The actor ran into an obstacle in its way (rather than landing on it).
	/// </summary>
	[NonSerialized]
	public Action<Actor, ContactInfo> ActorBlocked;
	/// <summary>
	/// A collision handler was broken through instead of collided with.
	/// </summary>
	[NonSerialized]
	public Action<Actor, CollisionHandler> ActorAbortedCollision;
	[NonSerialized]
	public Action<Actor> ActorBurned;

	private const float GroundProbeDistance = 1000.0f;
	private const float SkinWidth = 0.01f;
	private const int MaxContactAttempts = 4;

	private Vector2 m_velocity;
	private float m_liftInput;
	private float m_groundSuction;
	private bool m_hasJumped;

	private bool m_onGround;
	private float m_heightAboveGround = float.PositiveInfinity;
	private Vector2 m_lastGroundContactNormal = Vector2.up;
	private Collider2D m_lastGroundContactCollider;
	private PhysicsMaterial2D m_lastGroundContactMaterial;
	private CollisionHandler m_lastGroundContactCollisionHandler;

	private bool m_inWater;
	private float m_lastWaterDepth;
	private Vector2 m_lastWaterNormal = Vector2.up;

	private bool m_isBurning;
	private float m_burnTimer;

	private SurfaceEffectInstance[] m_surfaceEffects = new SurfaceEffectInstance[0];
	private SurfaceEffectInstance m_currentSurfaceEffect;

	private Collider2D[] m_colliders;
	private HashSet<Collider2D> m_ignoredColliders = new HashSet<Collider2D>();
	private HashSet<CollisionHandler> m_contacts = new HashSet<CollisionHandler>();
	private HashSet<CollisionHandler> m_stepContacts = new HashSet<CollisionHandler>();

	//------------------------------------------------------------------------------------------
	// Properties
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Input from 0 to 1 (negative when reversed) asking the actor to lift off.
	/// </summary>
	public virtual float LiftInput
	{
		get { return m_liftInput; }
		set { m_liftInput = value; }
	}

	/// <summary>
	/// Facing angle in degrees, counterclockwise from world right.
	/// </summary>
	public float Rotation
	{
		set { transform.rotation = Quaternion.AngleAxis(value, Vector3.forward); }
	}

	public Vector2 Velocity
	{
		get { return m_velocity; }
		set { m_velocity = value; }
	}

	/// <summary>
	/// Speed at which the actor is pulled back onto ground falling away beneath it; 0 lets it
	/// leave the ground freely.
	/// </summary>
	public float CurrentGroundSuction
	{
		set { m_groundSuction = value; }
	}

	public bool OnGround { get { return m_onGround; } }
	public float HeightAboveGround { get { return m_heightAboveGround; } }
	public float MinHeightAboveGround { get { return basePhysics.minHeightAboveGround; } }
	public bool InWater { get { return m_inWater; } }
	public float LastWaterDepth { get { return m_lastWaterDepth; } }
	public Vector2 LastWaterNormal { get { return m_lastWaterNormal; } }
	public Vector2 LastGroundContactNormal { get { return m_lastGroundContactNormal; } }
	public PhysicsMaterial2D LastGroundContactMaterial { get { return m_lastGroundContactMaterial; } }
	public CollisionHandler LastGroundContactCollisionHandler { get { return m_lastGroundContactCollisionHandler; } }
	public Collider2D LastGroundContactCollider { get { return m_lastGroundContactCollider; } }
	public bool IsBurning { get { return m_isBurning; } }

	//------------------------------------------------------------------------------------------
	// Actions
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Sets the actor on fire for burnSettings.duration, unless it is immune.
	/// </summary>
	public void Burn()
	{
		if (burnSettings.immuneToBurn)
		{
			return;
		}

		m_isBurning = true;
		m_burnTimer = burnSettings.duration;

		if (burnSettings.burnEffect)
		{
			burnSettings.burnEffect.SetActive(true);
		}

		if (ActorBurned != null)
		{
			ActorBurned(this);
		}
	}

	/// <summary>
	/// Adds the impulse to the velocity and lets go of the ground for this step, so suction does
	/// not hold the actor down.
	/// </summary>
	public void ApplyJumpImpulse(Vector2 impulse)
	{
		m_velocity += impulse;
		m_hasJumped = true;
	}

	/// <summary>
	/// Stops (or resumes) contacts with the given collider.
	/// </summary>
	public void IgnoreCollision(Collider2D collider, bool ignore = true)
	{
		if (!collider)
		{
			return;
		}

		if (ignore)
		{
			m_ignoredColliders.Add(collider);
		}
		else
		{
			m_ignoredColliders.Remove(collider);
		}
	}

	//------------------------------------------------------------------------------------------
	// Movement
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Base forces: gravity, and buoyancy and drag in water. Subclasses add theirs after calling
	/// the base.
	/// </summary>
	protected virtual void OnUpdateMovement()
	{
		float deltaTime = Time.deltaTime;

		m_velocity += Physics2D.gravity * (float)basePhysics.gravityScale * deltaTime;

		if (m_inWater)
		{
			// Full buoyancy once the actor is a body height under the surface.
			float submersion = Mathf.Clamp01(m_lastWaterDepth / Mathf.Max(basePhysics.minHeightAboveGround * 2.0f, 0.01f));
			m_velocity += m_lastWaterNormal * basePhysics.buoyancy * submersion * deltaTime;
			m_velocity *= 1.0f / (1.0f + basePhysics.waterDrag * deltaTime);
		}
	}

	protected virtual void OnUpdateVisuals()
	{
	}

	private void FixedUpdate()
	{
		float deltaTime = Time.deltaTime;

		OnUpdateMovement();

		float maxSpeed = basePhysics.maxSpeed;
		if (m_velocity.sqrMagnitude > maxSpeed * maxSpeed)
		{
			m_velocity = m_velocity.normalized * maxSpeed;
		}

		Vector2 previous = transform.position;
		Vector2 position = previous + m_velocity * deltaTime;

		m_stepContacts.Clear();

		SweepObstacles(previous, ref position);
		UpdateGround(ref position, deltaTime);
		UpdateWater(position);

		transform.position = new Vector3(position.x, position.y, transform.position.z);

		EndContacts();
		UpdateBurning(deltaTime);

		m_hasJumped = false;
	}

	private void Update()
	{
		UpdateSurfaceEffects(Time.deltaTime);
		OnUpdateVisuals();
	}

	//------------------------------------------------------------------------------------------
	// Contacts
	//------------------------------------------------------------------------------------------

	private bool IsCollidable(Collider2D collider)
	{
		if (!collider || collider.isTrigger || m_ignoredColliders.Contains(collider))
		{
			return false;
		}

		for (int i = 0; i < m_colliders.Length; ++i)
		{
			if (m_colliders[i] == collider)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Asks the handler whether the contact holds. A contact already held goes on without a new
	/// test; a failed test breaks through, ignoring the collider from then on.
	/// </summary>
	private bool TestContact(CollisionHandler handler, ContactInfo contactInfo)
	{
		if (!handler || m_contacts.Contains(handler) || m_stepContacts.Contains(handler))
		{
			return true;
		}

		if (handler.CollisionTest(this, contactInfo))
		{
			return true;
		}

		handler.CollisionIgnore(this, contactInfo);
		IgnoreCollision(handler.Collider);

		if (ActorAbortedCollision != null)
		{
			ActorAbortedCollision(this, handler);
		}

		return false;
	}

	/// <summary>
	/// Records a solid contact this step, calling the handler's enter or stay hook. A contact
	/// without a handler is new only when the actor has just reached it.
	/// </summary>
	private void AddContact(ContactInfo contactInfo, bool isNew)
	{
		CollisionHandler handler = contactInfo.collisionHandler;

		if (!handler && !isNew)
		{
			return;
		}

		if (handler)
		{
			if (m_stepContacts.Contains(handler))
			{
				return;
			}

			m_stepContacts.Add(handler);

			if (m_contacts.Contains(handler))
			{
				handler.CollisionStay(this, contactInfo);
				return;
			}

			handler.CollisionEnter(this, contactInfo);
		}

		if (ActorCollided != null)
		{
			ActorCollided(this, contactInfo);
		}
	}

	/// <summary>
	/// Calls the exit hook of every handler touched last step but not this one.
	/// </summary>
	private void EndContacts()
	{
		foreach (CollisionHandler handler in m_contacts)
		{
			if (handler && !m_stepContacts.Contains(handler))
			{
				ContactInfo contactInfo = new ContactInfo();
				contactInfo.normal = m_lastGroundContactNormal;
				contactInfo.position = transform.position;
				contactInfo.collisionHandler = handler;
				handler.CollisionExit(this, contactInfo);
			}
		}

		HashSet<CollisionHandler> contacts = m_contacts;
		m_contacts = m_stepContacts;
		m_stepContacts = contacts;
	}

	/// <summary>
	/// Casts along the step's movement, above step height, and stops at the first obstacle that
	/// holds, removing the velocity into it.
	/// </summary>
	private void SweepObstacles(Vector2 from, ref Vector2 to)
	{
		Vector2 delta = to - from;
		float distance = delta.magnitude;

		if (distance <= 0.0f)
		{
			return;
		}

		Vector2 direction = delta / distance;
		Vector2 offset = Vector2.up * (basePhysics.minHeightAboveGround + basePhysics.stepHeight);

		for (int attempt = 0; attempt < MaxContactAttempts; ++attempt)
		{
			// Cast a skin further than the move, so an obstacle the actor rests against is still met.
			RaycastHit2D[] hits = Physics2D.RaycastAll(from + offset, direction, distance + SkinWidth * 2.0f, basePhysics.collisionLayerMask);
			bool retry = false;

			foreach (RaycastHit2D hit in hits)
			{
				if (!IsCollidable(hit.collider))
				{
					continue;
				}

				ContactInfo contactInfo = new ContactInfo();
				contactInfo.normal = hit.normal;
				contactInfo.normalSpeed = -Vector2.Dot(m_velocity, hit.normal);
				contactInfo.position = hit.point;
				contactInfo.collisionHandler = GetCollisionHandler(hit.collider);

				// One-way objects hold only against movement into their upper side.
				if (contactInfo.collisionHandler && contactInfo.collisionHandler.oneWay && hit.normal.y <= 0.0f)
				{
					continue;
				}

				if (!TestContact(contactInfo.collisionHandler, contactInfo))
				{
					retry = true;
					break;
				}

				to = from + direction * Mathf.Min(distance, Mathf.Max(0.0f, hit.distance - SkinWidth));

				float into = Vector2.Dot(m_velocity, hit.normal);
				if (into < 0.0f)
				{
					m_velocity -= hit.normal * into;
				}

				AddContact(contactInfo, true);

				if (ActorBlocked != null)
				{
					ActorBlocked(this, contactInfo);
				}
				return;
			}

			if (!retry)
			{
				return;
			}
		}
	}

	private static CollisionHandler GetCollisionHandler(Collider2D collider)
	{
		CollisionHandler handler = collider.GetComponent<CollisionHandler>();
		return handler ? handler : collider.GetComponentInParent<CollisionHandler>();
	}

	/// <summary>
	/// Finds the highest surface under the position: the game's ground, or a collider reached
	/// within step height.
	/// </summary>
	private bool FindGround(Vector2 position, out float height, out Vector2 normal, out Collider2D collider)
	{
		height = float.NegativeInfinity;
		normal = Vector2.up;
		collider = null;
		bool found = false;

		float probe = basePhysics.minHeightAboveGround + basePhysics.stepHeight;

		// Off the laid terrain the extrapolated ground still holds the actor.
		PhysicsManager physics = Singleton<PhysicsManager>.Instance;
		if (physics)
		{
			float groundHeight = position.y;
			Vector2 groundNormal = Vector2.up;
			physics.GetGroundHeightAndNormal(position + Vector2.up * probe, ref groundHeight, ref groundNormal);
			height = groundHeight;
			normal = groundNormal;
			found = true;
		}

		RaycastHit2D[] hits = Physics2D.RaycastAll(position + Vector2.up * probe, -Vector2.up, probe + GroundProbeDistance, basePhysics.collisionLayerMask);

		foreach (RaycastHit2D hit in hits)
		{
			if (!IsCollidable(hit.collider))
			{
				continue;
			}

			if (hit.point.y > height)
			{
				height = hit.point.y;
				normal = hit.normal;
				collider = hit.collider;
				found = true;
			}
			break;
		}

		return found;
	}

	/// <summary>
	/// Puts the actor on the ground it reaches this step (or that suction holds it to), or lets
	/// it fly, telling listeners of landing and leaving.
	/// </summary>
	private void UpdateGround(ref Vector2 position, float deltaTime)
	{
		bool wasOnGround = m_onGround;
		float suctionDistance = (wasOnGround && !m_hasJumped) ? m_groundSuction * deltaTime : 0.0f;

		m_heightAboveGround = float.PositiveInfinity;

		for (int attempt = 0; attempt < MaxContactAttempts; ++attempt)
		{
			float height;
			Vector2 normal;
			Collider2D collider;

			if (!FindGround(position, out height, out normal, out collider))
			{
				break;
			}

			float clearance = position.y - height - basePhysics.minHeightAboveGround;
			m_heightAboveGround = Mathf.Max(0.0f, clearance);

			if (clearance > suctionDistance)
			{
				break;
			}

			ContactInfo contactInfo = new ContactInfo();
			contactInfo.normal = normal;
			contactInfo.normalSpeed = -Vector2.Dot(m_velocity, normal);
			contactInfo.position = new Vector3(position.x, height);
			contactInfo.collisionHandler = collider ? GetCollisionHandler(collider) : null;

			if (!TestContact(contactInfo.collisionHandler, contactInfo))
			{
				continue;
			}

			position.y = height + basePhysics.minHeightAboveGround;
			m_heightAboveGround = 0.0f;

			float into = Vector2.Dot(m_velocity, normal);
			if (into < 0.0f)
			{
				m_velocity -= normal * into;
			}

			m_onGround = true;
			m_lastGroundContactNormal = normal;
			m_lastGroundContactCollider = collider;
			m_lastGroundContactMaterial = collider ? collider.sharedMaterial : null;
			m_lastGroundContactCollisionHandler = contactInfo.collisionHandler;

			AddContact(contactInfo, !wasOnGround);

			// Listeners judge the landing by the actor's rotation before it takes the slope's.
			if (!wasOnGround && ActorLanded != null)
			{
				ActorLanded(this, contactInfo);
			}

			if (basePhysics.alignToGround)
			{
				Rotation = GeometryUtils.RotationFromRight(GeometryUtils.RotateRight(normal));
			}
			return;
		}

		m_onGround = false;

		if (wasOnGround && ActorLeftGround != null)
		{
			ActorLeftGround(this);
		}
	}

	//------------------------------------------------------------------------------------------
	// Water and burning
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Takes the higher of the ocean and river surfaces above the position, if any.
	/// </summary>
	private void UpdateWater(Vector2 position)
	{
		bool found = false;
		float surface = float.NegativeInfinity;
		Vector2 surfaceNormal = Vector2.up;

		if (Ocean.Instance)
		{
			float height = 0.0f;
			Vector2 normal = Vector2.up;
			if (Ocean.Instance.GetHeightAndNormal(position.x, ref height, ref normal))
			{
				surface = height;
				surfaceNormal = normal;
				found = true;
			}
		}

		if (River.Instance)
		{
			float height;
			Vector3 normal;
			if (River.Instance.GetHeightAndNormal(position.x, out height, out normal) && height > surface)
			{
				surface = height;
				surfaceNormal = normal;
				found = true;
			}
		}

		m_inWater = found && position.y < surface;

		if (m_inWater)
		{
			m_lastWaterDepth = surface - position.y;
			m_lastWaterNormal = surfaceNormal;
		}
		else
		{
			m_lastWaterDepth = 0.0f;
		}
	}

	private void UpdateBurning(float deltaTime)
	{
		if (!m_isBurning)
		{
			return;
		}

		m_burnTimer -= deltaTime;

		if (m_burnTimer <= 0.0f)
		{
			m_isBurning = false;

			if (burnSettings.burnEffect)
			{
				burnSettings.burnEffect.SetActive(false);
			}
		}
	}

	//------------------------------------------------------------------------------------------
	// Surface effects
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// The surface effect of the material of the ground last stood on, or null.
	/// </summary>
	private SurfaceEffectInstance FindSurfaceEffect()
	{
		return Array.Find(m_surfaceEffects, s => s.SurfaceConfig.material == m_lastGroundContactMaterial);
	}

	/// <summary>
	/// Drives the effect of the surface under the actor, deactivating the one it leaves. Every
	/// effect is updated, so a left surface's sticky particles still fade out.
	/// </summary>
	private void UpdateSurfaceEffects(float deltaTime)
	{
		SurfaceEffectInstance surfaceEffect = FindSurfaceEffect();

		if (m_currentSurfaceEffect != null && m_currentSurfaceEffect != surfaceEffect)
		{
			m_currentSurfaceEffect.Deactivate();
		}

		m_currentSurfaceEffect = surfaceEffect;

		if (surfaceEffect != null)
		{
			surfaceEffect.IsMovingOnSurface = m_onGround;
			surfaceEffect.HeightAboveGround = m_heightAboveGround;
		}

		foreach (SurfaceEffectInstance instance in m_surfaceEffects)
		{
			instance.UpdateEffects(deltaTime);
		}
	}

	private void OnSurfaceJumped(Actor actor)
	{
		SurfaceEffectInstance surfaceEffect = FindSurfaceEffect();

		if (surfaceEffect != null)
		{
			SoundManager.Instance.PlaySound(surfaceEffect.SurfaceConfig.jumpSound, SoundGroup.World);
		}
	}

	/// <summary>
	/// Plays a land sound of the surface landed on and spawns its impact effect at the contact.
	/// </summary>
	private void OnSurfaceLanded(Actor actor, ContactInfo contactInfo)
	{
		SurfaceEffectInstance surfaceEffect = FindSurfaceEffect();

		if (surfaceEffect != null)
		{
			SoundManager.Instance.PlayRandomSound(surfaceEffect.SurfaceConfig.landSounds, SoundGroup.World);

			if (surfaceEffect.SurfaceConfig.impactEffect)
			{
				Pool.Spawn(surfaceEffect.SurfaceConfig.impactEffect, contactInfo.position, GeometryUtils.QuaternionFromUp(contactInfo.normal));
			}
		}
	}

	//------------------------------------------------------------------------------------------
	// Triggers of collision handlers
	//------------------------------------------------------------------------------------------

	private void OnTriggerEnter2D(Collider2D collider)
	{
		CollisionHandlerTrigger trigger = collider.GetComponent<CollisionHandlerTrigger>();

		if (trigger && trigger.handler)
		{
			trigger.handler.TriggerEnter(this);
		}
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		CollisionHandlerTrigger trigger = collider.GetComponent<CollisionHandlerTrigger>();

		if (trigger && trigger.handler)
		{
			trigger.handler.TriggerExit(this);
		}
	}

	//------------------------------------------------------------------------------------------
	// MonoBehaviour
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// A SurfaceEffectSet on the object gives the actor one effect per entry.
	/// </summary>
	protected virtual void Awake()
	{
		m_colliders = GetComponentsInChildren<Collider2D>();

		SurfaceEffectSet surfaceEffectSet = GetComponent<SurfaceEffectSet>();
		if (surfaceEffectSet)
		{
			m_surfaceEffects = new SurfaceEffectInstance[surfaceEffectSet.list.Count];
			for (int i = 0; i < m_surfaceEffects.Length; ++i)
			{
				m_surfaceEffects[i] = new SurfaceEffectInstance();
				m_surfaceEffects[i].Initialise(surfaceEffectSet.list[i], surfaceAudio, moveEffectsTransform, hoverEffectsTransform);
			}
		}

		ActorJumped += OnSurfaceJumped;
		ActorLanded += OnSurfaceLanded;
	}

	/// <summary>
	/// A (re)enabled actor starts in the air, at rest, not burning and ignoring nothing.
	/// </summary>
	protected virtual void OnEnable()
	{
		m_velocity = Vector2.zero;
		m_liftInput = 0.0f;
		m_groundSuction = 0.0f;
		m_hasJumped = false;
		m_onGround = false;
		m_heightAboveGround = float.PositiveInfinity;
		m_inWater = false;
		m_lastWaterDepth = 0.0f;
		m_isBurning = false;
		m_ignoredColliders.Clear();
		m_contacts.Clear();

		if (burnSettings.burnEffect)
		{
			burnSettings.burnEffect.SetActive(false);
		}

		foreach (SurfaceEffectInstance surfaceEffect in m_surfaceEffects)
		{
			SoundManager.StopSFX += surfaceEffect.OnStopSFX;
		}
	}

	/// <summary>
	/// Surface effects stop and their particles clear.
	/// </summary>
	protected virtual void OnDisable()
	{
		m_currentSurfaceEffect = null;

		foreach (SurfaceEffectInstance surfaceEffect in m_surfaceEffects)
		{
			SoundManager.StopSFX -= surfaceEffect.OnStopSFX;
			surfaceEffect.Clear();
		}
	}

	protected virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position, transform.position + (Vector3)m_velocity * 0.1f);
	}
}
