using System;
using UnityEngine;

// Implements a handler that collides with the player, allowing for them to break

public class CollisionHandler : MonoBehaviour
{
    public bool 	oneWay;
    [Tooltip("This value will be subtracted from the normal speed for the hard landing test")]
    public float normalSoftenSpeed;

    private Collider2D m_collider;
	private GameObject m_triggerObj;
	private Collider2D m_trigger;

	public string	category = string.Empty;

	public Collider2D Collider { get { return m_collider; } }
	protected virtual bool CreateTriggerOnAwake { get { return false; } }

	public virtual bool CollisionTest(Actor actor, Actor.ContactInfo contactInfo)
	{
		// By default we always break so return true (e.g. no-collision)

		return true;
	}

	public virtual void CollisionIgnore(Actor actor, Actor.ContactInfo contactInfo)
	{
		actor.IgnoreCollision(m_collider);
    }

    public virtual void CollisionEnter(Actor actor, Actor.ContactInfo contactInfo)
    {
    }

    public virtual void CollisionStay(Actor actor, Actor.ContactInfo contactInfo)
    {
    }

    public virtual void CollisionExit(Actor actor, Actor.ContactInfo contactInfo)
    {
    }

    
	public virtual void TriggerEnter(Actor actor)
	{
	}

	/// <summary>
	/// Leaving the trigger turns collision with the solid collider back on, so a broken object can
	/// be hit again.
	/// </summary>
	public virtual void TriggerExit(Actor actor)
	{
		actor.IgnoreCollision(Collider, false);
	}

	// Create a trigger if we are enabling enableCollisionOnExit, which means child types can do the following case

	private T GetOrCreateTrigger<T>(T collider) where T: Collider2D
	{
		if (m_trigger && !(m_trigger is T))
		{
			Destroy(m_trigger);
			m_trigger = null;
		}

		if (!m_trigger)
		{
			m_triggerObj = new GameObject("Trigger", new Type[] { typeof(CollisionHandlerTrigger), typeof(T) });
			m_triggerObj.layer = gameObject.layer;

			// Setup transform

			Transform xform = m_triggerObj.transform;
			// The trigger child copies the parent's transform exactly, so the copied points line
			// up with the solid collider.
			xform.parent = transform;
			xform.localPosition = Vector3.zero;
            xform.localRotation = Quaternion.identity;
			xform.localScale = Vector3.one;

			// Setup trigger

			m_triggerObj.GetComponent<CollisionHandlerTrigger>().handler = this;
			m_trigger = m_triggerObj.GetComponent<T>();

            if (oneWay)
            {
                // Setup one way

                PlatformEffector2D platformEffector = m_triggerObj.AddComponent<PlatformEffector2D>();

                // Same one-way settings as the solid collider, so the trigger only reacts from the
                // same side.
                platformEffector.useColliderMask = false;
                platformEffector.surfaceArc = 90;
                platformEffector.sideArc = 0;
                platformEffector.useOneWay = true;

                m_trigger.usedByEffector = true;
            }
        }

		m_trigger.isTrigger = true;

		return (T)m_trigger;
	}
    
    protected void CreateTrigger()
	{
		if (Collider is EdgeCollider2D)
		{
			EdgeCollider2D edge = GetOrCreateTrigger<EdgeCollider2D>((EdgeCollider2D)Collider);

			// The points are cloned so later edits to the trigger shape don't share an array with
			// the solid collider. Collider types other than edge and polygon get no trigger.
			edge.points = (Vector2[])((EdgeCollider2D)Collider).points.Clone();
		}
		else if (Collider is PolygonCollider2D)
		{

			PolygonCollider2D edge = GetOrCreateTrigger<PolygonCollider2D>((PolygonCollider2D)Collider);

			edge.points = (Vector2[])((PolygonCollider2D)Collider).points.Clone();
		}
	}

    protected virtual void Awake()
    {
        m_collider = GetComponent<Collider2D>();
        if (m_collider == null) return;
        // Trigger colliders are left alone, so neither the one-way setup nor the exit trigger is
        // created.
        if (m_collider.isTrigger) return;	// Dont allow triggers

        if (oneWay)
        {
            // Setup one way

            PlatformEffector2D platformEffector = GetComponent<PlatformEffector2D>();
            if (platformEffector)
            {
            }
            else
            {
                platformEffector = gameObject.AddComponent<PlatformEffector2D>();
            }

            // Settings are forced even on an existing effector: a 90 degree surface arc, no side
            // arc, one-way on.
            platformEffector.useColliderMask = false;
            platformEffector.surfaceArc = 90;
            platformEffector.sideArc = 0;
            platformEffector.useOneWay = true;

            m_collider.usedByEffector = true;
        }

		// Runs after the one-way setup, so the trigger's oneWay check sees the same flag.
		if (CreateTriggerOnAwake)
			CreateTrigger ();
	}
}
