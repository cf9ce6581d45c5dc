/// <summary>
/// A row of a CustomDataLeaderboard, fixed once constructed. Rows carry no extra data.
/// </summary>
public class CustomDataLeaderboardEntry : ILeaderboardEntry
{
	private LeaderboardEntryCategory m_category;
	private string m_iconName;
	private string m_playerId;
	private string m_playerName;
	private int m_score;
	private Difficulty m_difficulty;
	private MissionMedal m_medal;

	/// <summary>
	/// Stores the arguments as given, with no checks, so null names or ids reach the getters
	/// unchanged.
	/// </summary>
	public CustomDataLeaderboardEntry(LeaderboardEntryCategory category, string iconName, string playerId, string playerName, int score, Difficulty difficulty, MissionMedal medal)
	{
		m_category = category;
		m_iconName = iconName;
		m_playerId = playerId;
		m_playerName = playerName;
		m_score = score;
		m_difficulty = difficulty;
		m_medal = medal;
	}

	public LeaderboardEntryCategory Category { get { return m_category; } }
	public string IconName { get { return m_iconName; } }
	public string PlayerId { get { return m_playerId; } }
	public string PlayerName { get { return m_playerName; } }
	public int Score { get { return m_score; } }
	public Difficulty Difficulty { get { return m_difficulty; } }
	/// <summary>
	/// Always empty: this row type keeps no extra data, whatever the leaderboard itself holds.
	/// </summary>
	public string ExtraData { get { return string.Empty; } }
	public MissionMedal Medal { get { return m_medal; } }
}
