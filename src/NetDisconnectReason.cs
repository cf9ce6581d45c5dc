/// <summary>
/// Why the client lost, or never got, its connection to a match.
/// </summary>
public enum NetDisconnectReason
{
	/// <summary>
	/// The server could not be reached when connecting.
	/// </summary>
	ConnectFailed,
	/// <summary>
	/// No match is hosted under the game code.
	/// </summary>
	MatchNotFound,
	/// <summary>
	/// The match already has Blackboard.MAX_PLAYERS players.
	/// </summary>
	MatchFull,
	/// <summary>
	/// The server stopped answering during the match.
	/// </summary>
	ConnectionLost,
	/// <summary>
	/// The host shut the match down.
	/// </summary>
	ServerShutdown,
}
