using System;
using System.Collections.Generic;

/// <summary>
/// Local leaderboard built in memory from rows of any source (saved, dummy and medal scores).
/// Entries keep the order they were added in until Sort is called.
/// </summary>
public class CustomDataLeaderboard : ILeaderboard
{
	private LeaderboardUnits m_units;
	private LeaderboardSorting m_sorting;
	private List<CustomDataLeaderboardEntry> m_entries = new List<CustomDataLeaderboardEntry>();

	public CustomDataLeaderboard(LeaderboardUnits units, LeaderboardSorting sorting)
	{
		m_units = units;
		m_sorting = sorting;
	}

	public LeaderboardScope Scope { get { return LeaderboardScope.Local; } }
	public int EntryCount { get { return m_entries.Count; } }
	public LeaderboardUnits Units { get { return m_units; } }
	public LeaderboardSorting Sorting { get { return m_sorting; } }

	public ILeaderboardEntry GetEntry(int index)
	{
		return m_entries[index];
	}

	public void ForEach(Action<ILeaderboardEntry> action)
	{
		foreach (ILeaderboardEntry entry in m_entries)
		{
			action(entry);
		}
	}

	public void AddEntry(CustomDataLeaderboardEntry entry)
	{
		m_entries.Add(entry);
	}

	/// <summary>
	/// Best score first under the board's sorting.
	/// </summary>
	public void Sort()
	{
		m_entries.Sort(delegate(CustomDataLeaderboardEntry a, CustomDataLeaderboardEntry b) {
			return (m_sorting == LeaderboardSorting.Descending) ? b.Score.CompareTo(a.Score) : a.Score.CompareTo(b.Score);
		});
	}

	/// <summary>
	/// Removes every entry from index maxEntries on.
	/// </summary>
	public void Trim(int maxEntries)
	{
		if (m_entries.Count > maxEntries)
		{
			m_entries.RemoveRange(maxEntries, m_entries.Count - maxEntries);
		}
	}
}
