/// <summary>
/// Count challenge that adds one each time a snowball player breaks on a collision, when
/// playerCategory is empty or equals that player's category. It listens only while enabled.
/// </summary>
public class Challenge_BreakSnowball : Challenge_Count
{
    [System.Serializable]
    public class BreakRequirements
    {
        public string playerCategory;
    }

    public BreakRequirements breakRequirements;

    private void OnSnowballBreakOnCollision(Player_Snowball player)
    {
        if (string.IsNullOrEmpty(breakRequirements.playerCategory) || player.category == breakRequirements.playerCategory)
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Player_Snowball.BreakOnCollision += OnSnowballBreakOnCollision;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player_Snowball.BreakOnCollision -= OnSnowballBreakOnCollision;
    }
}
