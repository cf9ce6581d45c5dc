/*
 * Drives a ground-following threat that chases the player along x, removes free destroyables it
 * overlaps and carries a dead player along. FixedUpdate applies an impulse toward a target
 * velocity worked out from the player's position and the terrain height; collision callbacks set
 * the ground flag and normal that FixedUpdate reads and then clears. Update grows speeds and
 * radius with mission distance through a chain of distance modifiers, then handles destruction and
 * audio, and LateUpdate turns the visual pivot. Particle systems are paused and the transform
 * shifted around location origin changes.
 */
using System;
using UnityEngine;

public class Chomper : Threat
{
    /// <summary>
    /// One growth stage: over its distance of mission travel, far speed, close speed and radius
    /// rise linearly by the given increases, stacked onto the totals of earlier stages.
    /// </summary>
    [Serializable]
    public class DistanceModifier
    {
        public float distance = 5000.0f;
        public float farSpeedIncrease = 5.0f;
        public float closeSpeedIncrease = 5.0f;
        public float radiusIncrease = 1.0f;
    }

    public float radius = 3.0f;
    public float coreRatio = 0.5f;
    public float height = 6.0f;
    public float closeSpeed = 20.0f;
    public float farSpeed = 40.0f;
    public float farDistance = 100.0f;
    public float caveHelperSpeedRatio = 0.75f;
    public float stopSpeedFilter = 4.0f;
    public float gravity = -40.0f;
    public LayerMask groundLayerMask;
    public float rotationFilter = 5.0f;
    public float nearPlayerDistance = 15.0f;
    public float nearPlayerHeight = 30.0f;
    public DistanceModifier[] distanceModifiers;

    [Header("Visuals")]
    public Transform rotationPivot;
    public Animator animator;

    private Rigidbody2D m_rigidbody;
    private float m_currentSpeed;
    private float m_coreRadius;
    private float m_sqrCoreRadius;
    private int m_distanceModifierIndex;
    private float m_previousDistance;
    private float m_previousCloseSpeed;
    private float m_previousFarSpeed;
    private float m_previousRadius;
    private ParticleSystem[] m_particleSystems;
    private bool m_playerIsDead;

    private bool m_isOnGround;
    private Vector2 m_groundNormal;

    /// <summary>
    /// Reports the base distance minus radius, so points within radius of the measured position
    /// give zero or negative values.
    /// </summary>
    public override float GetDistanceToPoint(Vector3 point)
    {
        return base.GetDistanceToPoint(point) - radius;
    }

    /// <summary>
    /// A point is inside if it lies in a box reaching the core radius to either side and above the
    /// center and height below it, or within the core circle. With radius 3 and coreRatio 0.5 the
    /// core radius is 1.5, so a point 5 below and 1 to the side is contained.
    /// </summary>
    public override bool Contains(Vector3 position)
    {
        Vector3 delta = position - transform.position;

        if (delta.x <= m_coreRadius && delta.x >= -m_coreRadius && delta.y <= m_coreRadius && delta.y >= -height)
        {
            return true;
        }

        if (delta.sqrMagnitude <= m_sqrCoreRadius)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Interpolates within the current stage using the distance travelled since that stage began.
    /// Requires at least one entry in distanceModifiers. Example: stage distance 5000, far speed 40
    /// and increase 5; at 2500 travelled t is 0.5, so farSpeed is 42.5.
    /// </summary>
    private void UpdateDistanceModifiers()
    {
        float distance = Mission.Instance.CurrentDistance;
        float delta = distance - m_previousDistance;

        if (delta > distanceModifiers[m_distanceModifierIndex].distance)
        {
            if (m_distanceModifierIndex < distanceModifiers.Length - 1)
            {
                // Remove overflow
                DistanceModifier modifier = distanceModifiers[m_distanceModifierIndex];
                float deltaOverflow = delta - modifier.distance;
                // Starts the next stage early by the overflow so it carries over; only one stage
                // is advanced per call, and the finished stage's full increases are folded into
                // the base totals.
                m_previousDistance = distance - deltaOverflow;
                m_previousFarSpeed += modifier.farSpeedIncrease;
                m_previousCloseSpeed += modifier.closeSpeedIncrease;
                m_previousRadius += modifier.radiusIncrease;

                m_distanceModifierIndex++;
            }
            else
            {
                // On the last stage the value holds at its full increase instead of growing
                // further.
                delta = distanceModifiers[m_distanceModifierIndex].distance;
            }
        }

        DistanceModifier currentModifier = distanceModifiers[m_distanceModifierIndex];
        float t = Mathf.Clamp01(delta / currentModifier.distance);

        farSpeed = m_previousFarSpeed + t * currentModifier.farSpeedIncrease;
        closeSpeed = m_previousCloseSpeed + t * currentModifier.closeSpeedIncrease;
        radius = m_previousRadius + t * currentModifier.radiusIncrease;

        // Speeds are rebuilt from the base totals every frame, so these global multipliers and
        // increases do not compound; they apply only once mission distance is positive.
        if (distance > 0.0f)
        {
            farSpeed *= Modifier_ThreatSpeed.CombinedFarSpeedMultiplier;
            farSpeed += Modifier_ThreatSpeed.CombinedFarSpeedIncrease;
            closeSpeed *= Modifier_ThreatSpeed.CombinedCloseSpeedMultiplier;
            closeSpeed += Modifier_ThreatSpeed.CombinedCloseSpeedIncrease;
        }
    }

    /// <summary>
    /// Picks a target speed and direction, then applies the impulse that turns the current velocity
    /// into direction times m_currentSpeed. The gravity-adjusted velocity only supplies the default
    /// direction when no later case replaces it.
    /// </summary>
    private void UpdateMovement()
    {
        Vector2 position = m_rigidbody.position;
        Vector2 velocity = m_rigidbody.velocity;
        velocity.y += gravity * Time.deltaTime;
        Vector2 direction = velocity.normalized;

        Transform target = Player.Instance ? Player.Instance.transform : MainCamera.Instance.transform;

        // While the chomper is in or above a cave and the target is above one, speed is a fixed
        // fraction of close speed, e.g. 20 * 0.75 = 15.
        if (Player.Instance && Singleton<PhysicsManager>.Instance.IsPositionInOrAboveCave((int)transform.position.x) && Singleton<PhysicsManager>.Instance.IsPointAboveCave(target.position))
        {
            m_currentSpeed = closeSpeed * caveHelperSpeedRatio;
        }
        else if (!Player.Instance || Player.Instance is Player_Dead)
        {
            m_currentSpeed = closeSpeed;
        }
        else
        {
            float distanceToPlayer = target.position.x - transform.position.x;

            // With the player behind, the chomper eases to a stop on the ground, or drops straight
            // down while airborne and keeps its current speed.
            if (distanceToPlayer < 0.0f)
            {
                if (m_isOnGround)
                {
                    m_currentSpeed = Mathf.Lerp(m_currentSpeed, 0.0f, stopSpeedFilter * Time.deltaTime);
                }
                else
                {
                    direction = Vector2.down;
                }
            }
            else
            {
                // Speed blends from closeSpeed at the core edge to farSpeed at farDistance beyond
                // it. With the defaults, a player 51.5 ahead and a core radius of 1.5 give t 0.5
                // and speed 30.
                distanceToPlayer -= m_coreRadius;
                float t = Mathf.Clamp01(distanceToPlayer / farDistance);
                m_currentSpeed = Mathf.Lerp(closeSpeed, farSpeed, t);
            }
        }

        // Ground is sampled from 2 units above the body, falling back to the lowest dynamic height
        // at this x.
        Vector3 positionOffset = new Vector3(0.0f, 2.0f, 0.0f);
        float height = 0.0f;
        Vector2 normal = Vector2.up;

        if (Singleton<Terrain>.Instance.IsPositionInBounds(position.x) &&
            (Singleton<PhysicsManager>.Instance.GetDynamicHeightAndNormal(position + (Vector2)positionOffset, groundLayerMask, out height, out normal) ||
            Singleton<PhysicsManager>.Instance.GetLowestDynamicHeight(position.x, out height)))
        {
            // A body below the surface is lifted to radius above it and treated as grounded with
            // the sampled normal.
            if (position.y < height)
            {
                position.y = height + radius;
                m_rigidbody.position = position;
                m_isOnGround = true;
                m_groundNormal = normal;
            }

            if (m_isOnGround)
            {
                // On ground, movement follows the direction that GeometryUtils.RotateRight derives
                // from the ground normal.
                direction = GeometryUtils.RotateRight(m_groundNormal);
            }
        }
        else if (Player.Instance && !(Player.Instance is Player_Dead))
        {
            // Outside the terrain bounds, or with no ground found, the chomper heads straight for
            // a living player.
            Vector3 delta = Player.Instance.transform.position - transform.position;
            direction = delta.normalized;
            height = position.y;
        }
        else if (Singleton<PhysicsManager>.Instance.GetDynamicHeightAndNormal(position.x, groundLayerMask, out height, out normal))
        {
            position.y = height + radius;
            m_rigidbody.position = position;
            direction = GeometryUtils.RotateRight(normal);
        }

        // For a Rigidbody2D an impulse changes velocity by impulse over mass, so mass times the
        // difference reaches the target velocity in one step.
        velocity = direction * m_currentSpeed;
        velocity = velocity - m_rigidbody.velocity;
        m_rigidbody.AddForce(velocity * m_rigidbody.mass, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Does nothing until the mission distance is positive. The index advances only when an entry
    /// is kept, because the loop relies on Despawn taking the entry out of FreeInstances.
    /// </summary>
    private void UpdateDestruction()
    {
        if (Mission.Instance.CurrentDistance <= 0.0)
        {
            return;
        }

        int index = 0;

        while (index < ThreatDestroyable.FreeInstances.Count)
        {
            ThreatDestroyable destroyable = ThreatDestroyable.FreeInstances[index];
            if (Contains(destroyable.transform.position))
            {
                destroyable.ContainByThreat(true);
                destroyable.Despawn();
            }
            else
            {
                index++;
            }
        }

        // A dead player is pinned to the chomper every frame. On the first such frame, the
        // resulting change in LookAtPos is passed to the game screen as an offset.
        Player player = Player.Instance;
        if (player && player is Player_Dead)
        {
            if (!m_playerIsDead)
            {
                m_playerIsDead = true;
                Vector3 offset = player.LookAtPos;
                player.transform.position = transform.position;
                GUIScreen.Get<GUIScreen_Game>().AddPlayerChangeOffset(player.LookAtPos - offset);
            }
            else
            {
                player.transform.position = transform.position;
            }
        }
        else
        {
            m_playerIsDead = false;
        }
    }

    /// <summary>
    /// By default the pivot faces away from the velocity. Near a living player it blends toward a
    /// rotation built from the negated player direction, weighted by horizontal times vertical
    /// closeness. Each factor falls from 1 at the core edge to 0 at nearPlayerDistance or
    /// nearPlayerHeight; a player 9 ahead and 1.5 above, with core radius 1.5, gives 0.5 times 1, a
    /// weight of 0.5.
    /// </summary>
    private void UpdateAnimation()
    {
        bool nearPlayer = false;
        Quaternion targetRotation = GeometryUtils.QuaternionFromRight(-m_rigidbody.velocity.normalized);

        if (Player.Instance && !(Player.Instance is Player_Dead))
        {
            Vector3 delta = Player.Instance.transform.position - transform.position;
            float x = Mathf.Clamp(1.0f - (delta.x - m_coreRadius) / nearPlayerDistance, 0.0f, 1.0f);
            float y = Mathf.Clamp(1.0f - (delta.y - m_coreRadius) / nearPlayerHeight, 0.0f, 1.0f);
            
            float weight = x * y;

            if (weight > 0.0f)
            {
                nearPlayer = true;
                Vector3 direction = delta.normalized;

                if (m_isOnGround)
                {
                    // When grounded, the weight shrinks by how far the player direction lines up
                    // with the ground normal, reaching zero for a player at or below the surface
                    // plane.
                    weight *= Mathf.Max(0.0f, Vector3.Dot(direction, m_groundNormal));
                }

                Quaternion towardsPlayerRotation = GeometryUtils.QuaternionFromRight(-direction);
                targetRotation = Quaternion.Slerp(targetRotation, towardsPlayerRotation, weight);
            }
            else
            {
                nearPlayer = false;
            }
        }

        animator.SetBool("near_player", nearPlayer);
        // Frame-rate scaled smoothing toward the target rotation.
        rotationPivot.rotation = Quaternion.Lerp(rotationPivot.rotation, targetRotation, rotationFilter * Time.deltaTime);
    }

    private void UpdateAudio()
    {
        // Fades the audio to silence while the game-over screen is open, and back to full volume
        // otherwise.
        float targetVolume = GUIScreen.Get<GUIScreen_GameOver>().IsOpen ? 0.0f : 1.0f;
        GetComponent<AudioSource>().volume = Mathf.Lerp(GetComponent<AudioSource>().volume, targetVolume, 5.0f * Time.deltaTime);
    }

    /// <summary>
    /// Any contact whose normal has an upward component marks the chomper grounded, and the last
    /// such contact supplies the normal. FixedUpdate clears the flag after moving, so collisions
    /// must report the ground again each step.
    /// </summary>
    private void UpdateGroundContact(Collision2D collision)
    {
        foreach (ContactPoint2D contact in collision.contacts)
        {
            if (Vector3.Dot(contact.normal, Vector3.up) > 0.0f)
            {
                m_isOnGround = true;
                m_groundNormal = contact.normal;
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Hitting a breakable that has an owner destroys that owner instead of counting as ground.
        BreakableCollisionHandler handler = collision.collider.GetComponent<BreakableCollisionHandler>();

        if (handler && handler.destroyableOwner)
        {
            handler.destroyableOwner.Destroy(null);
        }
        else
        {
            UpdateGroundContact(collision);
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        UpdateGroundContact(collision);
    }

    /// <summary>
    /// Particles are cleared and stopped before the origin shift and played again after it, so none
    /// remain at positions from before the shift.
    /// </summary>
    private void OnLocationPreOriginChanged()
    {
        foreach (ParticleSystem particleSystem in m_particleSystems)
        {
            particleSystem.Clear();
            particleSystem.Stop();
        }
    }

    private void OnLocationOriginChanged(Vector3 offset)
    {
        // Moves by the same offset as the origin, so the chomper keeps its place relative to the
        // world.
        transform.position += offset;
    }

    private void OnLocationPostOriginChanged()
    {
        foreach (ParticleSystem particleSystem in m_particleSystems)
        {
            particleSystem.Play();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_rigidbody = GetComponent<Rigidbody2D>();
        // The core radius is fixed from the radius at Awake, so later radius growth from distance
        // modifiers never changes Contains.
        m_coreRadius = radius * coreRatio;
        m_sqrCoreRadius = m_coreRadius * m_coreRadius;
        Location.PreOriginChanged += OnLocationPreOriginChanged;
        Location.OriginChanged += OnLocationOriginChanged;
        Location.PostOriginChanged += OnLocationPostOriginChanged;
    }

    /// <summary>
    /// Captures the inspector speeds and radius as the base for the first distance stage.
    /// </summary>
    private void Start()
    {
        m_distanceModifierIndex = 0;
        m_previousDistance = 0.0f;
        m_previousCloseSpeed = closeSpeed;
        m_previousFarSpeed = farSpeed;
        m_previousRadius = radius;

        m_particleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Location.PreOriginChanged -= OnLocationPreOriginChanged;
        Location.OriginChanged -= OnLocationOriginChanged;
        Location.PostOriginChanged -= OnLocationPostOriginChanged;
    }

    private void Update()
    {
        // A zero frame time, as when time scale is zero, skips all per-frame work.
        if (Time.deltaTime == 0.0f)
        {
            return;
        }

        UpdateDistanceModifiers();
        UpdateDestruction();
        UpdateAudio();
    }

    private void LateUpdate()
    {
        UpdateAnimation();
    }

    private void FixedUpdate()
    {
        UpdateMovement();

        // Reset after moving, so the next step only sees ground that collisions have reported
        // since.
        m_isOnGround = false;
    }

    /// <summary>
    /// Draws the Contains shape: the core circle and a box extending height below the center.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.25f);
        Gizmos.DrawSphere(transform.position, radius * coreRatio);
        Gizmos.DrawWireSphere(transform.position, radius * coreRatio);
        Gizmos.DrawCube(transform.position - Vector3.up * height * 0.5f, new Vector3(radius * coreRatio * 2.0f, height));
        Gizmos.DrawWireCube(transform.position - Vector3.up * height * 0.5f, new Vector3(radius * coreRatio * 2.0f, height));
    }
}
