/// <summary>
/// Count challenge that adds one per collected chain when the collectable category, the chain
/// category and the player category all match the requirements. An empty requirement accepts
/// anything, and the handler is attached only while enabled.
/// </summary>
public class Challenge_CollectChain : Challenge_Count
{
    [System.Serializable]
    public class CollectChainRequirements
    {
        public string collectableCategory;
        public string chainCategory;
        public string playerCategory;
    }

    public CollectChainRequirements collectChainRequirements;

    private void OnChainCollected(Player player, string collectableCategory, string chainCategory)
    {
        if ((string.IsNullOrEmpty(collectChainRequirements.collectableCategory) || collectableCategory == collectChainRequirements.collectableCategory) &&
            (string.IsNullOrEmpty(collectChainRequirements.chainCategory) || chainCategory == collectChainRequirements.chainCategory) &&
            CheckPlayerCategory(player, collectChainRequirements.playerCategory))
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        CollectableChain.ChainCollected += OnChainCollected;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        CollectableChain.ChainCollected -= OnChainCollected;
    }
}
