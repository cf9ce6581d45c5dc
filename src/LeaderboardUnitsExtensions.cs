public static class LeaderboardUnitsExtensions
{
	/// <summary>
	/// Formats a score according to which units it is in.
	/// </summary>
	/// <returns>The value string.</returns>
	/// <param name="units">Units.</param>
	/// <param name="value">Value.</param>
	public static string FormatScore (this LeaderboardUnits units, int value) {
		// This gives two decimals, so 12345 milliseconds shows as 12.35, unlike the three decimals
		// in LeaderboardManager.GetScoreString.
		if (units == LeaderboardUnits.Second)
			return (value / 1000f).ToString("N2");
		return value.ToString("N0");
	}
}
