using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardManager : Singleton<LeaderboardManager>
{
	[Serializable]
	public class UnitsString
	{
		public LeaderboardUnits units;
		public string singularString;
		public string pluralString;
	}

	List<LeaderboardGroup> m_leaderboardGroups = new List<LeaderboardGroup>();

	public List<UnitsString> unitsStrings;

	public List<LeaderboardGroup> LeaderboardGroups { get { return m_leaderboardGroups; } }

	public LeaderboardGroup GetLeaderboardGroup (string leaderboardId) {
		return m_leaderboardGroups.Find(l => l.MissionId == leaderboardId);
	}

	public void AddLeaderboardGroup (string missionId, Mission missionPrefab) {
		// Duplicates are checked by the missionId argument, which is also the id the group itself
		// is stored under.
		if (m_leaderboardGroups.Find(l => l.MissionId == missionId) == null) {
			m_leaderboardGroups.Add(
				new LeaderboardGroup(missionId, missionPrefab, missionPrefab.displayName, missionPrefab.iconName, missionPrefab.Units, missionPrefab.Sorting));
		}
	}

	/// <summary>
	/// Formats a score with its appropriate display format.
	/// </summary>
	/// <returns>The score string.</returns>
	/// <param name="units">Units.</param>
	/// <param name="value">Value.</param>
	public string GetScoreString (LeaderboardUnits units, int value) {
		// Second scores are stored in milliseconds: 12345 shows as 12.345 with three decimals.
		if (units == LeaderboardUnits.Second)
			return (value / 1000f).ToString("N3");
		return value.ToString("N0");
	}

	/// <summary>
	/// Gets a translated units string.
	/// </summary>
	/// <returns>The units string.</returns>
	/// <param name="units">Units.</param>
	/// <param name="value">Value.</param>
	public string GetUnitsString (LeaderboardUnits units, int value) {
		var s = unitsStrings.Find(u => u.units == units);
		if (s != null)
			return GUIUtils.GetTermTranslation((value == 1) ? s.singularString : s.pluralString);
		return string.Empty;
	}

	/// <summary>
	/// Clears all cached data, useful to force reloads if needed.
	/// </summary>
	public void ClearCachedData () {
		foreach (var l in m_leaderboardGroups) {
			l.ClearCachedData();
		}
	}

	/// <summary>
	/// Local boards hold translated dummy and medal names, so they are rebuilt after a language
	/// change.
	/// </summary>
	void OnLanguageChanged () {
		foreach (var l in m_leaderboardGroups) {
			l.ClearGeneratedLocalLeaderboard();
		}
	}

	protected override void Awake () {
		base.Awake();
		LocManager.LanguageChanged += OnLanguageChanged;
	}
}
