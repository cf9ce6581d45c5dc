/// <summary>
/// Whose scores a leaderboard shows: this device's save game, the player's friends, or everyone.
/// </summary>
public enum LeaderboardScope
{
	Local,
	Friends,
	Global,
}
