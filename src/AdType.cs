/// <summary>
/// Kinds of ad an AdManager can cache and show for a zone.
/// </summary>
public enum AdType
{
	Video,
	Playable,
	Offer,
	ForcedInterstitial,
}
