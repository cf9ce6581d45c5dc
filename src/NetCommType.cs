/// <summary>
/// How the client reaches the match it connects to.
/// </summary>
public enum NetCommType
{
	/// <summary>
	/// The match server is on this device or the local network.
	/// </summary>
	Local,
	/// <summary>
	/// The match server is reached over the internet.
	/// </summary>
	Internet,
}
