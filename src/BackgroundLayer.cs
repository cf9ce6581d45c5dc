/// <summary>
/// Depth band of a background object, nearest first. Values index the spawn manager's layers, so
/// they run from 0 without gaps.
/// </summary>
public enum BackgroundLayer
{
	Near,
	Middle,
	Far,
}
