/// <summary>
/// Count challenge that adds one per burned-on-bypass event when the player category, interaction
/// category and burn source category all match. Empty arrays or an empty burnCategory accept
/// anything. The arrays are read with no null check, so they must be serialized.
/// </summary>
public class Challenge_BurnOnBypass : Challenge_Count
{
    [System.Serializable]
    public class BurnRequirements
    {
        public string[] playerCategories;
        public string[] interactionCategories;
        public string burnCategory;
    }

    public BurnRequirements burnRequirements;

    private void OnBurned(Player player, InteractionTrigger interaction, string burnSourceCategory)
    {
        if ((burnRequirements.playerCategories.Length == 0 || ListUtils.Contains(burnRequirements.playerCategories, player.category)) &&
            (burnRequirements.interactionCategories.Length == 0 || ListUtils.Contains(burnRequirements.interactionCategories, interaction.category)) &&
            (string.IsNullOrEmpty(burnRequirements.burnCategory) || burnRequirements.burnCategory == burnSourceCategory))
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        BurnOnBypass.BurnedOnBypass += OnBurned;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        BurnOnBypass.BurnedOnBypass -= OnBurned;
    }
}
