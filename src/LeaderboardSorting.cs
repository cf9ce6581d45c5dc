/// <summary>
/// Order of a leaderboard: Descending puts the highest score first (higher is better), Ascending
/// the lowest (lower is better).
/// </summary>
public enum LeaderboardSorting
{
	Descending,
	Ascending,
}
