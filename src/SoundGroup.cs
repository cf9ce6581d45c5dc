/// <summary>
/// The channel a sound plays on: interface sounds or sounds of the game world.
/// </summary>
public enum SoundGroup
{
	UI,
	World
}
