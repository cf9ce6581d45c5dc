/// <summary>
/// The screen a multiplayer match is on, shared by every player through the blackboard.
/// </summary>
public enum BlackboardScreenState
{
	Lobby,
	Loading,
	Game,
	Pause,
	Points,
	Challenge
}
