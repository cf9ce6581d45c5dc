public static class LeaderboardUtils
{
	/// <summary>
	/// Descending sorting means higher is better; any other sorting means lower is better. Ties are
	/// never "better".
	/// </summary>
	public static bool IsScoreBetter (this LeaderboardSorting sorting, int thisScore, int thatScore) {
		return (sorting == LeaderboardSorting.Descending) ? (thisScore > thatScore) : (thisScore < thatScore);
	}

	public static bool IsScoreEqualOrBetter (this LeaderboardSorting sorting, int thisScore, int thatScore) {
		return (sorting == LeaderboardSorting.Descending) ? (thisScore >= thatScore) : (thisScore <= thatScore);
	}

	/// <summary>
	/// Determines whether a score is a high score for a given leaderboard.
	/// </summary>
	/// <param name="leaderboard">Leaderboard.</param>
	/// <param name="score">Score.</param>
	/// <param name="maxEntries">Entry limit.</param>
	public static bool IsHighScore (this ILeaderboard leaderboard, int score, int maxEntries) {
		// A board with free slots accepts any score. Otherwise the score must strictly beat at
		// least one entry, so a tie with the last entry does not count.
		if (leaderboard.EntryCount < maxEntries)
			return true;
		for (int i = 0; i < leaderboard.EntryCount; i++) {
			if (leaderboard.Sorting.IsScoreBetter(score, leaderboard.GetEntry(i).Score))
				return true;
		}
		return false;
	}
}
