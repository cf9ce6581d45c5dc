using System.Collections;

/// <summary>
/// One row of a leaderboard loaded from the server: a player's best score.
/// </summary>
public class OnlineLeaderboardEntry : ILeaderboardEntry
{
	public LeaderboardEntryCategory Category { get { return LeaderboardEntryCategory.SaveGame; } }
	public string PlayerId { get; private set; }
	public string PlayerName { get; private set; }
	/// <summary>
	/// Icon of the player's avatar item; empty when the avatar is not a known item.
	/// </summary>
	public string IconName { get; private set; }
	public int Score { get; private set; }
	public Difficulty Difficulty { get; private set; }
	public string ExtraData { get; private set; }
	public MissionMedal Medal { get { return null; } }

	public OnlineLeaderboardEntry(Hashtable hashtable)
	{
		PlayerId = HashtableUtils.GetString(hashtable, "player_id", string.Empty);
		PlayerName = HashtableUtils.GetString(hashtable, "name", string.Empty);
		Score = HashtableUtils.GetInt(hashtable, "score", 0);
		Difficulty = (Difficulty)HashtableUtils.GetInt(hashtable, "difficulty", 0);
		ExtraData = HashtableUtils.GetString(hashtable, "extradata", string.Empty);

		IconName = string.Empty;
		string avatar = HashtableUtils.GetString(hashtable, "avatar", string.Empty);
		if (!string.IsNullOrEmpty(avatar) && ItemManager.Instance)
		{
			Item avatarItem = ItemManager.Instance.GetItem("avatar", avatar);
			if (avatarItem)
				IconName = avatarItem.iconName;
		}
	}
}
