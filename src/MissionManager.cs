using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the game's missions and keeps one of them loaded as Mission.Instance: the selected
/// main mission (kept in the player prefs), or a temporary one such as the credits, which gives
/// way to the main mission again on its next Load.
/// </summary>
public class MissionManager : Singleton<MissionManager>
{
	public const string SelectedMainMissionKey = "selected_main_mission";
	
	[Header("Missions")]
	public List<Mission> mainMissions = new List<Mission>();
	public List<Mission> eventMissions = new List<Mission>();
	public Mission creditsMission;
	
	private List<OnlineEvent> m_events = new List<OnlineEvent>();
	
	/// <summary>
	/// The online events currently known.
	/// </summary>
	public List<OnlineEvent> Events
	{
		get { return m_events; }
	}
	
	/// <summary>
	/// The first available main mission that is on discount while still locked, or new to the
	/// player; null if there is none.
	/// </summary>
	public Mission NextDiscountedOrNewMission
	{
		get
		{
			foreach (Mission mission in mainMissions)
			{
				if (mission.IsAvailable && ((mission.IsDiscounted && !mission.Unlocked) || mission.IsNew))
				{
					return mission;
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// The number of completed main mission medals with that icon ("Medal_Gold" and so on).
	/// </summary>
	public int GetMedalCount(string medalIconName)
	{
		int count = 0;
		foreach (Mission mission in mainMissions)
		{
			foreach (MissionMedal medal in mission.medals)
			{
				if (medal.iconName == medalIconName && medal.IsComplete)
				{
					count++;
				}
			}
		}
		return count;
	}
	
	/// <summary>
	/// Makes sure the save game holds every mission and medal and the leaderboards a group for each
	/// mission, refreshes the mission costs and loads the selected main mission in place of the
	/// current one.
	/// </summary>
	public void Load()
	{
		foreach (Mission mission in mainMissions)
		{
			PrepareMission(mission);
		}
		foreach (Mission mission in eventMissions)
		{
			PrepareMission(mission);
		}
		if (creditsMission)
		{
			PrepareMission(creditsMission);
		}
		LoadMission(GetSelectedMainMission(), false);
	}
	
	/// <summary>
	/// Keeps the mission as the selected main mission and loads it, then returns to the title.
	/// </summary>
	public void SelectMainMission(Mission mission)
	{
		PlayerPrefs.SetString(SelectedMainMissionKey, mission.name);
		if (!Mission.Instance || Mission.Instance.name != mission.name || Mission.Instance.IsTemporary)
		{
			LoadMission(mission, false);
		}
		GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
	}
	
	/// <summary>
	/// Loads a mission outside the main selection and starts it.
	/// </summary>
	public void StartTemporaryMission(Mission mission)
	{
		LoadMission(mission, true);
		Mission.Instance.Begin();
	}
	
	private void PrepareMission(Mission mission)
	{
		SaveGameManager.CreateMission(mission.MissionId, mission.Units, mission.Sorting);
		foreach (MissionMedal medal in mission.medals)
		{
			SaveGameManager.CreateMedal(mission.MissionId, medal.name);
		}
		mission.Init();
		mission.RefreshCurrentCost();
		Singleton<LeaderboardManager>.Instance.AddLeaderboardGroup(mission.MissionId, mission);
	}
	
	/// <summary>
	/// The saved main mission while it is unlocked; otherwise the first unlocked main mission,
	/// or the first one.
	/// </summary>
	private Mission GetSelectedMainMission()
	{
		string missionName = PlayerPrefs.GetString(SelectedMainMissionKey);
		Mission selectedMission = mainMissions.Find(m => m.name == missionName);
		if (selectedMission && selectedMission.Unlocked)
		{
			return selectedMission;
		}
		selectedMission = mainMissions.Find(m => m.Unlocked);
		return selectedMission ? selectedMission : mainMissions[0];
	}
	
	/// <summary>
	/// Destroys the current mission instance and instantiates the given mission under this
	/// manager. The instance keeps the prefab's name, which is its mission id.
	/// </summary>
	private void LoadMission(Mission missionPrefab, bool isTemporary)
	{
		if (Mission.Instance)
		{
			Mission.Instance.Destroy();
		}
		Mission mission = Instantiate(missionPrefab, transform);
		mission.name = missionPrefab.name;
		mission.IsTemporary = isTemporary;
		mission.OnInstantiated();
	}
}
