using UnityEngine;

/// <summary>
/// A score to reach on a mission (gold, silver, bronze). It is complete once the best score
/// in the mission's saved leaderboard reaches it, and finalised once the rank screen has given
/// its stars or reward. Medals are child objects of the mission; the finalised flag is saved
/// per mission id and medal name.
/// </summary>
public class MissionMedal : MonoBehaviour, IObjective
{
	[Header("Medal")]
	public int score;
	public string iconName;
	/// <summary>
	/// The localisation term naming the medal.
	/// </summary>
	public string description;
	public int rewardStars = 1;
	public Reward reward;
	
	private Mission m_mission;
	
	/// <summary>
	/// The mission holding this medal.
	/// </summary>
	public Mission mission
	{
		get
		{
			if (!m_mission)
			{
				m_mission = gameObject.GetComponentInParent<Mission>(true);
			}
			return m_mission;
		}
	}
	
	public string IconName { get { return iconName; } }
	
	/// <summary>
	/// The localisation term; callers translate it.
	/// </summary>
	public string Description { get { return description; } }
	
	public int RewardStars { get { return rewardStars; } }
	
	public Reward Reward { get { return reward; } }
	
	/// <summary>
	/// True once the best saved score of the mission equals or beats the medal score, under the
	/// mission's sorting.
	/// </summary>
	public bool IsComplete
	{
		get
		{
			SaveGameLeaderboard leaderboard = SaveGameManager.GetLeaderboard(mission.MissionId);
			if (leaderboard == null || leaderboard.EntryCount == 0)
			{
				return false;
			}
			return LeaderboardUtils.IsScoreEqualOrBetter(mission.Sorting, leaderboard.GetEntry(0).Score, score);
		}
	}
	
	public bool IsFinalised
	{
		get { return SaveGameManager.GetMedalIsFinalised(mission.MissionId, name); }
		set { SaveGameManager.SetMedalIsFinalised(mission.MissionId, name, value); }
	}
}
