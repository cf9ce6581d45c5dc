using System;
using UnityEngine;

/// <summary>
/// The trigger around something the player can meet on the slope (an animal, a snowman...).
/// With a mount prefab, a player touching it that can mount it rides it, and the thing goes
/// back to the pool; the local player getting past it without mounting it has bypassed the
/// mount. Without a mount prefab, Passed is told when a player leaves the trigger.
/// </summary>
public class InteractionTrigger : MonoBehaviour
{
	public string category;
	[Tooltip("Player the toucher becomes by mounting this; none for a plain interaction")]
	public Player mountPrefab;

	public static Action<InteractionTrigger, Player> Passed;

	private Actor m_actor;
	private bool m_isResolved;

	/// <summary>
	/// The actor this trigger belongs to, if it has one.
	/// </summary>
	public Actor Actor
	{
		get { return m_actor; }
	}

	private void Awake()
	{
		m_actor = GetComponentInParent<Actor>();
	}

	private void OnEnable()
	{
		m_isResolved = false;
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		Player player = collider.GetComponent<Player>();

		if (!player || m_isResolved || !mountPrefab)
		{
			return;
		}

		if (player.Mount(mountPrefab, player.transform.position, player.transform.rotation, false, Vector2.zero, m_actor))
		{
			m_isResolved = true;
			Pool.Despawn(m_actor ? m_actor.gameObject : gameObject);
		}
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		Player player = collider.GetComponent<Player>();

		if (!player || m_isResolved || mountPrefab)
		{
			return;
		}

		m_isResolved = true;

		if (Passed != null)
		{
			Passed(this, player);
		}
	}

	/// <summary>
	/// A mount the local player has got past without mounting it is bypassed.
	/// </summary>
	private void Update()
	{
		Player player = Player.Instance;

		if (m_isResolved || !mountPrefab || !player || player.transform.position.x <= transform.position.x)
		{
			return;
		}

		m_isResolved = true;

		if (Player.BypassedMount != null)
		{
			Player.BypassedMount(player, this);
		}
	}
}
