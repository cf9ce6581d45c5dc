using System;

/// <summary>
/// A list of scores, sorted by its Sorting, from a local or online source.
/// </summary>
public interface ILeaderboard
{
	LeaderboardScope Scope { get; }
	int EntryCount { get; }
	LeaderboardUnits Units { get; }
	LeaderboardSorting Sorting { get; }

	ILeaderboardEntry GetEntry(int index);
	void ForEach(Action<ILeaderboardEntry> action);
}
