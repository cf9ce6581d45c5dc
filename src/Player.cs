using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A playable character moved by its Actor: the local skier, or a mount (animal, vehicle,
/// snowball...) that took over from it. Mounting spawns a new Player from a prefab that remembers
/// its riders; dismounting or damage brings the last rider back. It holds the flame powerup,
/// tricks, attachments, followers and time to live, and reports what happens to it through the
/// static events.
/// </summary>
public class Player : MonoBehaviour
{
	//------------------------------------------------------------------------------------------
	// Nested types
	//------------------------------------------------------------------------------------------

	public class HitHazardInfo
	{
		public bool wasDamageDone;
	}

	public enum TrickDirection
	{
		Left,
		Right,
		Up,
		Down
	}

	/// <summary>
	/// One bit per TrickDirection: 1 &lt;&lt; (int)direction.
	/// </summary>
	[Flags]
	public enum TrickDirectionMask
	{
		None = 0,
		Left = 1 << (int)TrickDirection.Left,
		Right = 1 << (int)TrickDirection.Right,
		Up = 1 << (int)TrickDirection.Up,
		Down = 1 << (int)TrickDirection.Down,
		Any = Left | Right | Up | Down
	}

	[Flags]
	public enum DamageFlags
	{
		None = 0,
		IgnoreInvulnerability = 1 << 0
	}

	public class Trick
	{
		public TrickDirection direction;
	}

	[Serializable]
	public class TrickSettings
	{
		public float duration = 0.6f;
		[Tooltip("Model trigger set for each trick direction: left, right, up, down")]
		public string[] modelTriggers = new string[] { "trick_left", "trick_right", "trick_up", "trick_down" };
	}

	[Serializable]
	public class MountSettings
	{
		public bool canMount = true;
		[Tooltip("Seconds before the player gets off again; 0 or less for no limit")]
		public float timeToLive = -1.0f;
		public float invulnerableDuration = 1.0f;
		[Tooltip("Attachment showing this player riding a mount")]
		public Attachment riderAttachment;
	}

	[Serializable]
	public class DamageSettings
	{
		[Tooltip("Player this one becomes when damaged without a rider to fall back to")]
		public Player damagedPrefab;
		public float invulnerableDuration = 1.5f;
		[Tooltip("Largest angle between the player's up and the ground for a clean landing")]
		public float maxLandingAngle = 70.0f;
		[Tooltip("Largest angle between a contact normal and world up that is not a crash")]
		public float maxCollisionAngle = 60.0f;
		[Tooltip("Flame level from which the player breaks through breakable objects")]
		public FlamePowerup.Level breakIgnitionLevel = FlamePowerup.Level.Blue;
		public GameObject damageEffect;
	}

	[Serializable]
	public class BurnSettings
	{
		public ModifiableBool igniteOnBurn = false;
		public FlamePowerup.Level ignitionLevel = FlamePowerup.Level.Red;
	}

	//------------------------------------------------------------------------------------------
	// Events
	//------------------------------------------------------------------------------------------

	public static Action<Player, Player, Actor, bool> Mounted;
	public static Action<Player, Player> Dismounted;
	public static Action<Player, CollisionHandler> AbortedCollision;
	public static Action<Player, Hazard, HitHazardInfo> HitHazard;
	public static Action<Player, Actor.ContactInfo> Collided;
	public static Action<Player> LeftGround;
	public static Action<Player> Landed;
	public static Action<Player> Burned;
	public static Action<Player, InteractionTrigger> BypassedMount;
	public static Action<Player, Trick, bool> TrickFinished;
	public static Action<Player, Player> DamageTaken;
	public static Action<Player> LeaderFollowed;

	/// <summary>
	/// The local player, set by PlayerManager.
	/// </summary>
	public static Player Instance { get; internal set; }

	public static bool ReverseControls { get; set; }

	//------------------------------------------------------------------------------------------
	// Settings
	//------------------------------------------------------------------------------------------

	[Header("Category")]
	public string category;
	public string subCategory;
	public string modelCategory;
	public string modelIconName;

	[Header("Model")]
	public ModelRenderer model;
	public Vector3 lookAtOffset;
	public AttachmentSeat[] seats;

	[Header("Stunts")]
	public bool alwaysBreakCombo;
	public TrickSettings trickSettings = new TrickSettings();

	[Header("Mount")]
	public MountSettings mountSettings = new MountSettings();

	[Header("Damage")]
	public DamageSettings damageSettings = new DamageSettings();

	[Header("Flame")]
	[SerializeField]
	private FlamePowerup m_flamePowerup = new FlamePowerup();
	public BurnSettings burnSettings = new BurnSettings();

	//------------------------------------------------------------------------------------------
	// State
	//------------------------------------------------------------------------------------------

	private Actor m_actor;
	private PlayerManager.PlayerType m_playerType;
	private Player m_prefab;
	private List<Player> m_riders = new List<Player>();
	private List<Follower> m_followers = new List<Follower>();
	private List<Trick> m_finishedTricks = new List<Trick>();
	private Trick m_currentTrick;
	private float m_trickTimer;
	private float m_timeToLive;
	private float m_invulnerableTimer;
	private bool m_isRemoved;

	//------------------------------------------------------------------------------------------
	// Properties
	//------------------------------------------------------------------------------------------

	public Actor Actor { get { return m_actor; } }
	public string Category { get { return category; } }
	public string SubCategory { get { return subCategory; } }
	public string ModelCategory { get { return modelCategory; } }
	public string ModelIconName { get { return modelIconName; } }
	public List<Follower> Followers { get { return m_followers; } }
	public bool AlwaysBreakCombo { get { return alwaysBreakCombo; } }
	public FlamePowerup FlamePowerup { get { return m_flamePowerup; } }
	public FlamePowerup.Level IgnitionLevel { get { return m_flamePowerup.IgnitionLevel; } }
	public Trick CurrentTrick { get { return m_currentTrick; } }
	public bool HasTimeToLive { get { return mountSettings.timeToLive > 0.0f; } }
	internal PlayerManager.PlayerType Type { get { return m_playerType; } }

	public float TimeToLiveRatio
	{
		get { return HasTimeToLive ? Mathf.Clamp01(m_timeToLive / mountSettings.timeToLive) : 0.0f; }
	}

	public bool IsInvulnerable
	{
		get { return m_invulnerableTimer > 0.0f; }
	}

	/// <summary>
	/// Where the camera looks: the player plus its offset, moved on by each follower's offset.
	/// </summary>
	public Vector3 LookAtPos
	{
		get
		{
			Vector3 pos = transform.position + lookAtOffset;
			foreach (Follower follower in m_followers)
			{
				if (follower)
				{
					pos += follower.cameraOffset;
				}
			}
			return pos;
		}
	}

	public virtual float LiftInput
	{
		set
		{
			if (m_actor)
			{
				m_actor.LiftInput = value;
			}
		}
	}

	//------------------------------------------------------------------------------------------
	// Spawning (PlayerManager)
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Called by PlayerManager on a new instance, before anyone is told about it.
	/// </summary>
	internal void OnSpawned(PlayerManager.PlayerType playerType, Player prefab)
	{
		m_playerType = playerType;
		m_prefab = prefab;
	}

	/// <summary>
	/// Called by PlayerManager before the instance is destroyed: it stops listening to its actor
	/// and its followers let go.
	/// </summary>
	internal void OnRemoved()
	{
		m_isRemoved = true;
		UnsubscribeActor();

		foreach (Follower follower in m_followers)
		{
			if (follower)
			{
				if (follower.detachedPrefab)
				{
					Pool.Spawn(follower.detachedPrefab, follower.transform.position, follower.transform.rotation);
				}
				Pool.Despawn(follower.gameObject);
			}
		}
		m_followers.Clear();
	}

	/// <summary>
	/// Replaces this player with one from the prefab at the same place, speed and flame, keeping
	/// the riders. A player already replaced returns null.
	/// </summary>
	protected Player Become(Player prefab)
	{
		if (m_isRemoved)
		{
			return null;
		}

		Player player = PlayerManager.ReplacePlayer(this, prefab, transform.position, transform.rotation, m_actor.Velocity, IgnitionLevel);
		player.m_riders = new List<Player>(m_riders);
		return player;
	}

	//------------------------------------------------------------------------------------------
	// Mounting
	//------------------------------------------------------------------------------------------

	protected virtual bool CanMount(Player prefab)
	{
		return mountSettings.canMount && prefab.category != category;
	}

	/// <summary>
	/// Becomes the mount from the prefab, adding velocity to the current one. Returns null when
	/// this player cannot mount it (unless forced). A mount replaced by another is lost, which
	/// counts as damage done; the original rider is kept.
	/// </summary>
	public Player Mount(Player prefab, Vector3 position, Quaternion rotation, bool ignited, Vector2 velocity, Actor sourceActor = null, bool force = false)
	{
		if (!prefab || m_isRemoved || (!force && !CanMount(prefab)))
		{
			return null;
		}

		bool wasDamageDone = m_riders.Count > 0;
		List<Player> riders = new List<Player>(m_riders);
		if (!wasDamageDone)
		{
			riders.Add(m_prefab);
		}

		FlamePowerup.Level level = IgnitionLevel;
		if (ignited && level == FlamePowerup.Level.None)
		{
			level = FlamePowerup.Level.Red;
		}

		Player mounted = PlayerManager.ReplacePlayer(this, prefab, position, rotation, m_actor.Velocity + velocity, level);
		mounted.m_riders = riders;
		mounted.m_invulnerableTimer = mounted.mountSettings.invulnerableDuration;

		Player rider = riders[riders.Count - 1];
		if (rider && rider.mountSettings.riderAttachment)
		{
			mounted.TryAttach(rider.mountSettings.riderAttachment, true, false, null);
		}

		if (Mounted != null)
		{
			Mounted(this, mounted, sourceActor, wasDamageDone);
		}
		return mounted;
	}

	/// <summary>
	/// Lets the passengers go (spawning their detached objects and effects if asked) and, if
	/// asked and there is one, brings the last rider back in this player's place. Returns the
	/// player in charge afterwards (this one when no rider comes back).
	/// </summary>
	public Player Dismount(bool restoreRider, bool spawnDetachedPrefabs, bool spawnEffects)
	{
		ForEachAttachNode(node =>
		{
			if (node.Attachment && !node.Attachment.isPlayer)
			{
				Detach(node, spawnDetachedPrefabs, spawnEffects);
			}
		});

		if (!restoreRider || m_riders.Count == 0 || m_isRemoved)
		{
			return this;
		}

		Player riderPrefab = m_riders[m_riders.Count - 1];
		Player rider = PlayerManager.ReplacePlayer(this, riderPrefab, transform.position, transform.rotation, m_actor.Velocity, IgnitionLevel);
		rider.m_riders = m_riders.GetRange(0, m_riders.Count - 1);
		rider.m_invulnerableTimer = rider.mountSettings.invulnerableDuration;

		if (Dismounted != null)
		{
			Dismounted(this, rider);
		}
		return rider;
	}

	//------------------------------------------------------------------------------------------
	// Attachments
	//------------------------------------------------------------------------------------------

	private void ForEachAttachNode(Action<AttachNode> action)
	{
		if (seats != null)
		{
			foreach (AttachmentSeat seat in seats)
			{
				foreach (AttachNode node in seat.nodes)
				{
					if (node)
					{
						action(node);
					}
				}
			}
		}

		foreach (Follower follower in m_followers)
		{
			if (follower && follower.seats != null)
			{
				foreach (AttachmentSeat seat in follower.seats)
				{
					foreach (AttachNode node in seat.nodes)
					{
						if (node)
						{
							action(node);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The last attach node (player seats first, then followers') that matches.
	/// </summary>
	public AttachNode FindLastAttachNode(Predicate<AttachNode> match)
	{
		AttachNode found = null;
		ForEachAttachNode(node =>
		{
			if (match(node))
			{
				found = node;
			}
		});
		return found;
	}

	public bool HasAttachment(string attachmentCategory)
	{
		return FindLastAttachNode(node => node.Attachment && node.Attachment.attachmentCategory == attachmentCategory) != null;
	}

	/// <summary>
	/// Seats an instance of the prefab on a free unlocked node, or else on the node holding the
	/// lowest priority attachment below its own (any priority when forced), which detaches. The
	/// source object it came from, if any, goes back to the pool.
	/// </summary>
	public bool TryAttach(Attachment prefab, bool force, bool spawnEffect, GameObject source)
	{
		if (!prefab)
		{
			return false;
		}

		AttachNode freeNode = null;
		AttachNode replaceNode = null;
		ForEachAttachNode(node =>
		{
			if (node.locked)
			{
				return;
			}
			if (!node.Attachment)
			{
				if (!freeNode)
				{
					freeNode = node;
				}
			}
			else if ((force || node.Attachment.priority < prefab.priority) &&
				(!replaceNode || node.Attachment.priority < replaceNode.Attachment.priority))
			{
				replaceNode = node;
			}
		});

		AttachNode target = freeNode ? freeNode : replaceNode;
		if (!target)
		{
			return false;
		}

		if (target.Attachment)
		{
			Detach(target, true, spawnEffect);
		}

		Attachment attachment = Instantiate(prefab, target.transform.position, target.transform.rotation);
		attachment.transform.parent = target.transform;
		target.Attachment = attachment;

		if (source)
		{
			Pool.Despawn(source);
		}
		return true;
	}

	private void Detach(AttachNode node, bool spawnDetachedPrefab, bool spawnEffect)
	{
		Attachment attachment = node.Attachment;
		node.Attachment = null;

		if (spawnDetachedPrefab)
		{
			attachment.SpawnDetachedPrefab(attachment.transform, spawnEffect);
		}
		Destroy(attachment.gameObject);
	}

	//------------------------------------------------------------------------------------------
	// Flame
	//------------------------------------------------------------------------------------------

	public void Ignite(FlamePowerup.Level level)
	{
		m_flamePowerup.Ignite(level);
	}

	public void Douse()
	{
		m_flamePowerup.Douse();
	}

	//------------------------------------------------------------------------------------------
	// Tricks
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Starts a trick in the given direction while in the air and not already in a trick. It
	/// counts once its duration has run; its success is decided on landing.
	/// </summary>
	public virtual void StartTrick(TrickDirection direction)
	{
		if (!m_actor || m_actor.OnGround || m_currentTrick != null)
		{
			return;
		}

		m_currentTrick = new Trick();
		m_currentTrick.direction = direction;
		m_trickTimer = trickSettings.duration;

		int index = (int)direction;
		if (model && trickSettings.modelTriggers != null && index < trickSettings.modelTriggers.Length)
		{
			model.SetTrigger(trickSettings.modelTriggers[index]);
		}
	}

	private void UpdateTrick(float deltaTime)
	{
		if (m_currentTrick == null)
		{
			return;
		}

		m_trickTimer -= deltaTime;

		if (m_trickTimer <= 0.0f)
		{
			m_finishedTricks.Add(m_currentTrick);
			m_currentTrick = null;
		}
	}

	//------------------------------------------------------------------------------------------
	// Damage
	//------------------------------------------------------------------------------------------

	public virtual bool CanDieByAvalanche()
	{
		return true;
	}

	/// <summary>
	/// Loses the mount (back to the last rider) or becomes the damaged prefab. Nothing happens
	/// while invulnerable (unless ignored) or with nothing to fall back to. Returns whether
	/// damage was done.
	/// </summary>
	public virtual bool TakeDamage(DamageFlags flags)
	{
		if (m_isRemoved || (IsInvulnerable && (flags & DamageFlags.IgnoreInvulnerability) == 0))
		{
			return false;
		}

		Player next;
		if (m_riders.Count > 0)
		{
			next = Dismount(true, true, true);
		}
		else if (damageSettings.damagedPrefab)
		{
			next = Become(damageSettings.damagedPrefab);
		}
		else
		{
			return false;
		}

		if (damageSettings.damageEffect)
		{
			Pool.Spawn(damageSettings.damageEffect, transform.position, transform.rotation);
		}

		next.m_invulnerableTimer = Mathf.Max(next.m_invulnerableTimer, next.damageSettings.invulnerableDuration);

		if (DamageTaken != null)
		{
			DamageTaken(this, next);
		}
		return true;
	}

	public void Hit(Hazard hazard)
	{
		HitHazardInfo info = new HitHazardInfo();
		info.wasDamageDone = TakeDamage(DamageFlags.None);

		if (HitHazard != null)
		{
			HitHazard(this, hazard, info);
		}
	}

	/// <summary>
	/// Whether this player breaks through the breakable it touched: it does while invulnerable
	/// or burning with a strong enough flame.
	/// </summary>
	public bool ShouldBreak(BreakableCollisionHandler collisionHandler, Actor.ContactInfo contactInfo)
	{
		return IsInvulnerable || (IgnitionLevel != FlamePowerup.Level.None && IgnitionLevel >= damageSettings.breakIgnitionLevel);
	}

	/// <summary>
	/// A clean landing is close enough to the ground's slope.
	/// </summary>
	protected virtual bool IsSafeLanding(Actor.ContactInfo contactInfo)
	{
		return Vector2.Angle(transform.up, contactInfo.normal) <= damageSettings.maxLandingAngle;
	}

	/// <summary>
	/// What a bad landing does; returns whether the player was damaged.
	/// </summary>
	protected virtual bool CrashLanding(Actor.ContactInfo contactInfo)
	{
		return TakeDamage(DamageFlags.None);
	}

	/// <summary>
	/// What running into something too steep to stand on does.
	/// </summary>
	protected virtual void OnCrashCollision(Actor.ContactInfo contactInfo)
	{
		TakeDamage(DamageFlags.None);
	}

	//------------------------------------------------------------------------------------------
	// Actor callbacks
	//------------------------------------------------------------------------------------------

	private void OnActorLeftGround(Actor actor)
	{
		m_finishedTricks.Clear();

		if (LeftGround != null)
		{
			LeftGround(this);
		}
	}

	/// <summary>
	/// Finished tricks succeed only on a clean landing with no trick still running; the one
	/// running fails. A bad landing crashes before Landed is told.
	/// </summary>
	private void OnActorLanded(Actor actor, Actor.ContactInfo contactInfo)
	{
		Trick unfinishedTrick = m_currentTrick;
		m_currentTrick = null;
		bool safe = unfinishedTrick == null && IsSafeLanding(contactInfo);

		List<Trick> finishedTricks = new List<Trick>(m_finishedTricks);
		m_finishedTricks.Clear();

		if (TrickFinished != null)
		{
			foreach (Trick trick in finishedTricks)
			{
				TrickFinished(this, trick, safe);
			}
			if (unfinishedTrick != null)
			{
				TrickFinished(this, unfinishedTrick, false);
			}
		}

		if (!safe && CrashLanding(contactInfo))
		{
			return;
		}

		if (Landed != null)
		{
			Landed(this);
		}
	}

	private void OnActorCollided(Actor actor, Actor.ContactInfo contactInfo)
	{
		if (Collided != null)
		{
			Collided(this, contactInfo);
		}
	}

	/// <summary>
	/// Running into an obstacle too steep to ride over is a crash.
	/// </summary>
	private void OnActorBlocked(Actor actor, Actor.ContactInfo contactInfo)
	{
		if (Vector2.Angle(contactInfo.normal, Vector2.up) > damageSettings.maxCollisionAngle)
		{
			OnCrashCollision(contactInfo);
		}
	}

	private void OnActorAbortedCollision(Actor actor, CollisionHandler collisionHandler)
	{
		if (AbortedCollision != null)
		{
			AbortedCollision(this, collisionHandler);
		}
	}

	private void OnActorBurned(Actor actor)
	{
		if (Burned != null)
		{
			Burned(this);
		}

		if (burnSettings.igniteOnBurn)
		{
			Ignite(burnSettings.ignitionLevel);
		}
	}

	//------------------------------------------------------------------------------------------
	// Followers
	//------------------------------------------------------------------------------------------

	/// <summary>
	/// A loose follower whose leader is of this player's category joins the line behind it.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collider)
	{
		Follower follower = collider.GetComponentInParent<Follower>();

		if (follower && follower.leaderPrefab && follower.leaderPrefab.category == category && !m_followers.Contains(follower))
		{
			m_followers.Add(follower);

			if (LeaderFollowed != null)
			{
				LeaderFollowed(this);
			}
		}
	}

	/// <summary>
	/// Each follower keeps followDistance behind the one before it, facing the same way.
	/// </summary>
	private void UpdateFollowers()
	{
		m_followers.RemoveAll(follower => !follower);

		Transform leader = transform;
		foreach (Follower follower in m_followers)
		{
			follower.transform.position = leader.position - leader.right * follower.followDistance;
			follower.transform.rotation = leader.rotation;
			leader = follower.transform;
		}
	}

	//------------------------------------------------------------------------------------------
	// MonoBehaviour
	//------------------------------------------------------------------------------------------

	protected virtual void Awake()
	{
		m_actor = GetComponent<Actor>();
		if (!m_actor)
		{
			m_actor = GetComponentInChildren<Actor>();
		}
	}

	protected virtual void OnEnable()
	{
		m_timeToLive = mountSettings.timeToLive;
		m_currentTrick = null;
		m_finishedTricks.Clear();

		if (m_actor)
		{
			m_actor.ActorLeftGround += OnActorLeftGround;
			m_actor.ActorLanded += OnActorLanded;
			m_actor.ActorCollided += OnActorCollided;
			m_actor.ActorBlocked += OnActorBlocked;
			m_actor.ActorAbortedCollision += OnActorAbortedCollision;
			m_actor.ActorBurned += OnActorBurned;
		}
	}

	protected virtual void OnDisable()
	{
		UnsubscribeActor();
	}

	private void UnsubscribeActor()
	{
		if (m_actor)
		{
			m_actor.ActorLeftGround -= OnActorLeftGround;
			m_actor.ActorLanded -= OnActorLanded;
			m_actor.ActorCollided -= OnActorCollided;
			m_actor.ActorBlocked -= OnActorBlocked;
			m_actor.ActorAbortedCollision -= OnActorAbortedCollision;
			m_actor.ActorBurned -= OnActorBurned;
		}
	}

	/// <summary>
	/// Runs down invulnerability, the flame, the current trick and the time to live; when that
	/// runs out the player gets off its mount.
	/// </summary>
	protected virtual void Update()
	{
		float deltaTime = Time.deltaTime;

		if (m_invulnerableTimer > 0.0f)
		{
			m_invulnerableTimer -= deltaTime;
		}

		m_flamePowerup.Update(deltaTime);
		UpdateTrick(deltaTime);

		if (HasTimeToLive && m_timeToLive > 0.0f)
		{
			m_timeToLive -= deltaTime;

			if (m_timeToLive <= 0.0f)
			{
				Dismount(true, true, true);
			}
		}
	}

	protected virtual void LateUpdate()
	{
		UpdateFollowers();
	}
}
