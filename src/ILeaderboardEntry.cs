/// <summary>
/// One row of a leaderboard. Medal is set only for Medal rows.
/// </summary>
public interface ILeaderboardEntry
{
	LeaderboardEntryCategory Category { get; }
	string IconName { get; }
	string PlayerId { get; }
	string PlayerName { get; }
	int Score { get; }
	Difficulty Difficulty { get; }
	string ExtraData { get; }
	MissionMedal Medal { get; }
}
