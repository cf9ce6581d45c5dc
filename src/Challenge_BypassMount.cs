/// <summary>
/// Count challenge that adds one each time the player bypasses a mount, when the player category
/// and the interaction's category match the requirements. An empty requirement accepts anything.
/// </summary>
public class Challenge_BypassMount : Challenge_Count
{
    [System.Serializable]
    public class BypassMountRequirements
    {
        public string playerCategory;
        public string mountCategory;
    }

    public BypassMountRequirements bypassMountRequirements;

    private void OnPlayerBypassedMount(Player player, InteractionTrigger interaction)
    {
        if (CheckPlayerCategory(player, bypassMountRequirements.playerCategory) &&
            ((string.IsNullOrEmpty(bypassMountRequirements.mountCategory) || bypassMountRequirements.mountCategory == interaction.category)))
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Player.BypassedMount += OnPlayerBypassedMount;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.BypassedMount -= OnPlayerBypassedMount;
    }
}
