/// <summary>
/// Which press / release sounds a button makes.
/// </summary>
public enum ButtonSoundType
{
	Normal,
	Back
}
