/// <summary>
/// What a BlackboardMessage carries. Written as a byte, so values stay below 256.
/// </summary>
public enum BlackboardMessageType : byte
{
	None,
	/// <summary>
	/// dataInt: the speaking player's UID; dataString: the speech text; extraDataString: its
	/// parameter.
	/// </summary>
	Speech,
	/// <summary>
	/// dataString: the powerup's name; dataInt: the UID of the player who used it.
	/// </summary>
	ApplyPowerup,
}
