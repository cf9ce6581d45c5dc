using System;

/// <summary>
/// One player of a multiplayer match as the blackboard holds it. UIDs start at 1; 0 means no
/// player.
/// </summary>
[Serializable]
public class BlackboardPlayer
{
	public enum ConnectionState
	{
		Connected,
		Disconnected,
	}

	public enum ChallengeStatus
	{
		None,
		Successful,
		Failed,
	}

	/// <summary>
	/// Low while the player's round trip to the server stays under NetClient.highPingTime.
	/// </summary>
	public enum PingState
	{
		Low,
		High,
	}

	public int uid;
	public string displayName = string.Empty;
	/// <summary>
	/// Name of the player's item in the "avatar" item set.
	/// </summary>
	public string avatarName = string.Empty;
	public int gamePoints;
	public int challengePoints;
	public int challengePlacement;
	public int gamePlacement;
	public bool isWinner;
	public bool isDead;
	/// <summary>
	/// Name of the powerup the player holds; empty for none.
	/// </summary>
	public string powerupName = string.Empty;
	public ConnectionState connectionState;
	public ChallengeStatus challengeStatus;
	public PingState pingState;

	/// <summary>
	/// The icon of the player's avatar item, or of the avatar set's default item when the player's
	/// is unknown.
	/// </summary>
	public string GetAvatarIconName()
	{
		Item avatarItem = ItemManager.Instance.GetItem("avatar", avatarName);
		if (!avatarItem)
		{
			avatarItem = ItemManager.Instance.GetItemSet("avatar").DefaultItem;
		}
		return avatarItem ? avatarItem.iconName : string.Empty;
	}
}
