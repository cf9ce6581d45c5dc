/*
 * Count challenge that counts backflip landings meeting BackflipRequirements. Takeoff zeroes the
 * per-jump trick counter and records the category of the surface left. Each successful trick of
 * the right player category and an allowed direction adds to that counter. On the backflip-landed
 * event every requirement is checked and the count goes up. Handlers are attached only while
 * enabled.
 */
using UnityEngine;

public class Challenge_Backflip : Challenge_Count
{
    [System.Serializable]
    public class BackflipRequirements
    {
        public string playerCategory;
        public bool insideCave;
        public int consecutiveCount = 1;
        public int consecutiveTrickCount;
        public FlamePowerup.Level ignitionLevel;
        public Player.TrickDirectionMask trickDirectionMask = Player.TrickDirectionMask.Any;
        public PhysicsMaterial2D physicsMaterial;
        public string jumpSurfaceCategory;
        public string landSurfaceCategory;
        /// <summary>
        /// A negative value turns off the distance limit; otherwise the landing must happen before
        /// the mission reaches this distance.
        /// </summary>
        public float maxDistance = -1.0f;
    }

    public BackflipRequirements backflipRequirements;
    public bool countMultipleBackflipsPerLand = true;

    private int m_consecutiveTrickCount;
    private string m_previousColliderCategory;

    /// <summary>
    /// When more than one trick is required, that number is passed into the translated description.
    /// </summary>
    public override string Description { get { return (backflipRequirements.consecutiveTrickCount > 1) ? GUIUtils.GetTermTranslation(description, backflipRequirements.consecutiveTrickCount) : base.Description; } }

    private void OnPlayerTakeoff(Player player)
    {
        m_consecutiveTrickCount = 0;
        // With no collision handler on the last ground contact the category is null, which then
        // fails any non-empty jumpSurfaceCategory.
        if (player.Actor.LastGroundContactCollisionHandler)
            m_previousColliderCategory = player.Actor.LastGroundContactCollisionHandler.category;
        else
            m_previousColliderCategory = null;
    }

    private void OnPlayerTrickFinished(Player player, Player.Trick trick, bool success)
    {
        // The trick's direction selects one bit of the mask: direction 2 needs bit value 4 set, so
        // Any must have the bits for all directions set.
        if (success && (string.IsNullOrEmpty(backflipRequirements.playerCategory) || backflipRequirements.playerCategory == player.Category) && ((int)backflipRequirements.trickDirectionMask & (1 << (int)trick.direction)) != 0)
        {
            m_consecutiveTrickCount++;
        }
    }

    private void OnBackflipLanded(int consecutiveCount, string mountCategory)
    {
        // Every clause must hold. An empty string, a null material or a negative maxDistance turns
        // off its clause.
        if (consecutiveCount >= backflipRequirements.consecutiveCount &&
            (string.IsNullOrEmpty(backflipRequirements.playerCategory) || backflipRequirements.playerCategory == mountCategory) &&
            (!backflipRequirements.insideCave || Singleton<PhysicsManager>.Instance.IsPointInCave(Player.Instance.transform.position)) &&
            m_consecutiveTrickCount >= backflipRequirements.consecutiveTrickCount &&
            Player.Instance.IgnitionLevel >= backflipRequirements.ignitionLevel &&
            (backflipRequirements.physicsMaterial == null || (Player.Instance.Actor.LastGroundContactCollider && backflipRequirements.physicsMaterial == Player.Instance.Actor.LastGroundContactCollider.sharedMaterial)) &&
            (string.IsNullOrEmpty(backflipRequirements.jumpSurfaceCategory) || backflipRequirements.jumpSurfaceCategory == m_previousColliderCategory) &&
            (string.IsNullOrEmpty(backflipRequirements.landSurfaceCategory) || (Player.Instance.Actor.LastGroundContactCollisionHandler && backflipRequirements.landSurfaceCategory == Player.Instance.Actor.LastGroundContactCollisionHandler.category)) &&
            (backflipRequirements.maxDistance < 0.0f || Mission.Instance.CurrentDistance < backflipRequirements.maxDistance))
        {
            // With consecutiveCount 5 and consecutiveTrickCount 2, integer division adds 2. With
            // consecutiveTrickCount 0 it adds 5, and with countMultipleBackflipsPerLand off it
            // adds 1.
            int count = countMultipleBackflipsPerLand ? (backflipRequirements.consecutiveTrickCount > 0 ? consecutiveCount / backflipRequirements.consecutiveTrickCount : consecutiveCount) : 1;
            IncrementCount(count);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Player.LeftGround += OnPlayerTakeoff;
        Player.TrickFinished += OnPlayerTrickFinished;
        Stunt_Backflip.OnBackflipLanded += OnBackflipLanded;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.LeftGround -= OnPlayerTakeoff;
        Player.TrickFinished -= OnPlayerTrickFinished;
        Stunt_Backflip.OnBackflipLanded -= OnBackflipLanded;
    }
}
