/// <summary>
/// Why a multiplayer match is paused.
/// </summary>
public enum NetPauseReason
{
	None,
	/// <summary>
	/// A player opened the pause screen.
	/// </summary>
	PlayerPaused,
	/// <summary>
	/// A player lost the connection and the others wait for them.
	/// </summary>
	PlayerDisconnected,
}
