/// <summary>
/// How a downloaded save game is taken: Normal applies the local changes to it, Overwrite replaces
/// the local save game with it.
/// </summary>
public enum SaveGameMergeMode
{
	Normal,
	Overwrite,
}
