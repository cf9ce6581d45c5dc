/// <summary>
/// Moments a model speaks a voice line for.
/// </summary>
public enum VOEvent
{
	Select,
	AttachmentChatter,
}
