/// <summary>
/// Where a local leaderboard row comes from: a score saved by the player, a mission's dummy score,
/// or a medal's target score.
/// </summary>
public enum LeaderboardEntryCategory
{
	SaveGame,
	Dummy,
	Medal,
}
