/// <summary>
/// Who a powerup is used on.
/// </summary>
public enum PowerupTarget
{
	/// <summary>
	/// The player who uses it; sent with target UID 0.
	/// </summary>
	Self,
	/// <summary>
	/// The player picked in the points piece, or a random other player.
	/// </summary>
	SingleOther,
	/// <summary>
	/// The player with the most points other than the user.
	/// </summary>
	Leader,
}
