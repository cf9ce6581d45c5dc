/// <summary>
/// Each layer has its own SpawnManager: NPCs spawns the location's npcSpawnParams, Game the rest.
/// </summary>
public enum SpawnLayer
{
	NPCs,
	Game,
}
