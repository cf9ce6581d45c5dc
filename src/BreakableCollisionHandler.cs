using UnityEngine;

// Implements a handler that collides with the player, allowing for them to break

public class BreakableCollisionHandler : CollisionHandler
{
	[Tooltip("Should this only break if player is airbourne?")]
    public bool airCollisionOnly = false;

	[Tooltip("Optional effect to spawn when broken")]
	public GameObject breakEffect;

	[Tooltip("Optional hazard that will be hit when broken")]
	public Hazard hazard;

	[Tooltip("Once broken can this be collided with again by the same actor?")]
	public bool enableCollisionOnExit = false;

	[Tooltip("The root game objec that contains a Destroyable component")]
	public AvalancheDestroyable destroyableOwner;

	[Tooltip("Always destroy this object when broken. Requires a Destroyable Owner")]
	public bool alwaysDestroy = false;

	[Tooltip("Max speed of the actor along the normal of the collision before breaking")]
	public float maxNormalSpeed = 50;

	[Tooltip("Max angle from the collision normal to the world up vector before breaking. A value of 180 or greater will mean this can't be broken based on angle")]
	public float maxNormalAngle = 30;

	protected override bool CreateTriggerOnAwake { get { return enableCollisionOnExit; } }

	/// <summary>
	/// Returns true to keep the collision solid and false to break through. The order matters: too
	/// much normal speed breaks the object before any angle test is made.
	/// </summary>
	public override bool CollisionTest (Actor actor, Actor.ContactInfo contactInfo)
	{
		// This shouldn't be broken, so exit

		if (airCollisionOnly && actor.OnGround)
			return true;

        // Shortcuts that always allow a break

        if (contactInfo.normalSpeed > maxNormalSpeed)
        {
            // Hitting faster than maxNormalSpeed along the normal always breaks the object.
            return false;
        }

		// Atan2(x, y) measures the angle from world up, clockwise. For example, normal (1, 1) gives
		// 45 degrees, and with the object rotated 15 degrees clockwise (z of -15) the local angle is 30.
		float normalAngle = Mathf.Atan2(contactInfo.normal.x, contactInfo.normal.y)*Mathf.Rad2Deg;
		float localAngle = Mathf.Abs(GeometryUtils.NormaliseAngle180(normalAngle+transform.eulerAngles.z));

		// A maxNormalAngle of 180 or more turns the angle test off.
		if (maxNormalAngle < 180 && localAngle > maxNormalAngle)
		{
			return false;
		}

		// Check for cases where the object can be broken but we don't have enough velocity

		if (actor.basePhysics.breakOnTouchCategories.Contains(category) && localAngle >= actor.basePhysics.breakOnTouchNormalAngleThreshold)
		{
			return false;
		}

		// Allow the player to handle this case as they need

		Player player = actor.GetComponent<Player>();

		if (player && player.ShouldBreak(this, contactInfo))
		{
			return false;
		}

		// If we reach here, we can break it

		return true;
	}

	/// <summary>
	/// Runs on a break: the actor stops colliding with this object, then the effect, hazard and
	/// destruction follow.
	/// </summary>
	public override void CollisionIgnore (Actor actor, Actor.ContactInfo contactInfo)
	{
		base.CollisionIgnore (actor, contactInfo);

		if (breakEffect)
		{
			// Spawn the effect

			Quaternion rot = GeometryUtils.QuaternionFromUp(contactInfo.normal);
			Pool.Spawn(breakEffect, contactInfo.position, rot);
		}

		if (hazard)
		{
			// Hit player

			Player player = actor.GetComponent<Player>();

			if (player)
				player.Hit(hazard);
		}

		// Destruction needs destroyableOwner. Without it the object is only passed through.
		if (alwaysDestroy || actor.basePhysics.destroyOnBreakCategories.Contains(category))
		{
			if (destroyableOwner)
				destroyableOwner.Destroy(actor.GetComponent<Player>());
		}
	}
}
