/// <summary>
/// A channel whose volume can be ducked (lowered while something else holds attention).
/// </summary>
public enum DuckGroup
{
	Music,
	World
}
