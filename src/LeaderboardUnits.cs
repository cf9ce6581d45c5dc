/// <summary>
/// What a leaderboard score counts. Seconds are stored as milliseconds.
/// </summary>
public enum LeaderboardUnits
{
	Point,
	Metre,
	Second,
}
