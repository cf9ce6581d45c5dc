/*
 * Keeps a local leaderboard of at most ten score entries, ranked by score in the direction that
 * Sorting gives, and stores it to and from Hashtables. AddEntry and MergeFrom sort and then trim
 * after changing the list, so what gets dropped is always the lowest-ranked entries. MergeFrom
 * joins two copies of the same board by matching entries on player name and score together.
 * Entries are copied when another board is copied or merged in, so the two boards never share
 * entry objects.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class SaveGameLeaderboard : SaveGameElement<SaveGameLeaderboard>, ILeaderboard
{
	/// <summary>
	/// Trim keeps only this many entries and runs after Sort, so the entries kept are the top ten
	/// by rank.
	/// </summary>
	public const int MaxEntries = 10;


	private LeaderboardUnits m_units;
	private LeaderboardSorting m_sorting;
	/// <summary>
	/// The list is ranked only after AddEntry, SortAndTrim or MergeFrom; Load keeps the stored
	/// order as it is.
	/// </summary>
	private List<SaveGameLeaderboardEntry> m_entries = new List<SaveGameLeaderboardEntry>();

	public SaveGameLeaderboard() {}

	public SaveGameLeaderboard(LeaderboardUnits units, LeaderboardSorting sorting)
	{
		m_units = units;
		m_sorting = sorting;
	}

	public LeaderboardScope Scope { get { return LeaderboardScope.Local; } }
	public int EntryCount { get { return m_entries.Count; } }

	public LeaderboardUnits Units { get { return m_units; } set { m_units = value; } }
	public LeaderboardSorting Sorting { get { return m_sorting; } set { m_sorting = value; } }

	public ILeaderboardEntry GetEntry(int index) { return m_entries[index]; }
	public void ForEach(Action<ILeaderboardEntry> action) { foreach (ILeaderboardEntry entry in m_entries) action(entry); }


	/// <summary>
	/// The new entry is ranked along with the others, so it may be the one Trim removes. For
	/// example, with ten descending scores whose lowest is 50, adding a 40 leaves the list
	/// unchanged.
	/// </summary>
	public void AddEntry(SaveGameLeaderboardEntry entry)
	{
		m_entries.Add(entry);
		SortAndTrim();
	}

	public void SortAndTrim()
	{
		Sort();
		Trim();
	}

	protected override void CopyFrom(SaveGameLeaderboard other)
	{
		// Entries are appended to any already present, as copies, so marking one submitted through
		// the copy leaves the source as it was.
		m_entries.AddRange(other.m_entries.ConvertAll(e => e.Copy()));
		m_units = other.m_units;
		m_sorting = other.m_sorting;
	}

	public void Sort()
	{
		m_entries.Sort(delegate(SaveGameLeaderboardEntry a, SaveGameLeaderboardEntry b) {
			// Descending puts higher scores first, so scores 5, 9, 7 become 9, 7, 5. Only the
			// score is compared, and List.Sort is not stable, so entries with equal scores may
			// come out in any order.
			return (m_sorting == LeaderboardSorting.Descending) ? (b.Score.CompareTo(a.Score)) : (a.Score.CompareTo(b.Score));
		});
	}

	/// <summary>
	/// Returns true only when entries were cut. For example, 13 entries become 10 through
	/// RemoveRange(10, 3).
	/// </summary>
	public bool Trim()
	{
		if (m_entries.Count > MaxEntries)
		{
			m_entries.RemoveRange(MaxEntries, m_entries.Count - MaxEntries);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true if any entry was added, upgraded or trimmed away. A match needs the same name
	/// and the same score, so one player with a different score counts as a new entry. A match only
	/// ever gains data: IsSubmitted can go from false to true but never back, and Difficulty is
	/// replaced only while the existing one is Easy.
	/// </summary>
	protected override bool MergeFrom(SaveGameLeaderboard other)
	{
		bool merged = false;

		// Copy all the missing entries and merge existing.
		foreach (SaveGameLeaderboardEntry otherEntry in other.m_entries)
		{
			// Find the equivalent one in our existing entries table.
			SaveGameLeaderboardEntry existingEntry = m_entries.Find(e => e.PlayerName == otherEntry.PlayerName && e.Score == otherEntry.Score);

			// Do we have this one?
			if (existingEntry != null)
			{
				// Merge it.
				if (otherEntry.IsSubmitted && !existingEntry.IsSubmitted)
				{
					existingEntry.IsSubmitted = true;
					merged = true;
				}

				if (otherEntry.Difficulty != existingEntry.Difficulty)
				{
					if (existingEntry.Difficulty == Difficulty.Easy)
					{
						existingEntry.Difficulty = otherEntry.Difficulty;
						merged = true;
					}
				}
			}
			else
			{
				// This one is new, add it to our list.
				m_entries.Add(otherEntry.Copy());
				merged = true;
			}
		}

		// Now sort and trim to max entries.
		Sort();
		// Sort here uses this board's own sorting, because the other board's units and sorting are
		// copied in only after this step.
		if (Trim())
			merged = true;

		// Taking over units and sorting does not by itself make the method return true.
		m_units = other.m_units;
		m_sorting = other.m_sorting;

		return merged;
	}

	protected override void Save(Hashtable data)
	{
		// Entries
		ArrayList entriesData = new ArrayList(m_entries.Count);
		foreach (SaveGameLeaderboardEntry entry in m_entries)
		{
			entriesData.Add(entry.ToHashtable());
		}

		data["entries"] = entriesData;
		data["units"] = m_units.ToString();
		data["sorting"] = m_sorting.ToString();
	}

	protected override void Load(Hashtable data)
	{
		// Load entries.
		ArrayList entriesData = (ArrayList)data["entries"];
		// Existing entries are replaced, not merged, and the loaded list is neither sorted nor
		// trimmed.
		m_entries.Clear();
		foreach (Hashtable entryData in entriesData)
		{
			SaveGameLeaderboardEntry entry = new SaveGameLeaderboardEntry();
			entry.FromHashtable(entryData);
			m_entries.Add(entry);
		}

		// units and sorting.
		m_units = HashtableUtils.GetEnum<LeaderboardUnits>(data, "units");
		m_sorting = HashtableUtils.GetEnum<LeaderboardSorting>(data, "sorting");
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append("  ").Append("[Leaderboard] (").Append(m_units).Append(", ").Append(m_sorting).Append(")\n");
		if (m_entries.Count > 0)
		{
			for (int i = 0; i < m_entries.Count; ++i)
			{
				SaveGameLeaderboardEntry entry = m_entries[i];
				builder.Append("  ").Append("  ").Append(i).Append(": ").Append(entry.ToString()).Append("\n");
			}
		}
		else
		{
			builder.Append("  ").Append("  ").Append("<no entries>\n");
		}

		return builder.ToString();
	}
}

public class SaveGameLeaderboardEntry : SaveGameElement<SaveGameLeaderboardEntry>, IComparable, ILeaderboardEntry
{
	private string m_iconName;
	private string m_playerName;
	private int m_score;
	/// <summary>
	/// Easy is also the value that MergeFrom lets another copy overwrite.
	/// </summary>
	private Difficulty m_difficulty = Difficulty.Easy;
	private string m_extraData;

	private bool m_isSubmitted;

	public SaveGameLeaderboardEntry() {}

	public SaveGameLeaderboardEntry(string iconName, string playerName, int score, Difficulty difficulty, string extraData)
	{
		m_iconName = iconName;
		m_playerName = playerName;
		m_score = score;
		m_difficulty = difficulty;
		m_extraData = extraData;
		m_isSubmitted = false;
	}

	public LeaderboardEntryCategory Category { get { return LeaderboardEntryCategory.SaveGame; } }
	public string IconName { get { return m_iconName; } set { m_iconName = value; } }
	/// <summary>
	/// PlayerId is always empty, so leaderboard merging has to match entries on name and score
	/// instead.
	/// </summary>
	public string PlayerId { get { return string.Empty; } }
	public string PlayerName { get { return m_playerName; } set { m_playerName = value; } }
	public int Score { get { return m_score; } }
	public Difficulty Difficulty { get { return m_difficulty; } set { m_difficulty = value; } }
	public string ExtraData { get { return m_extraData; } set { m_extraData = value; } }
	public MissionMedal Medal { get { return null; } }

	public bool IsSubmitted { get { return m_isSubmitted; } set { m_isSubmitted = value; } }

	protected override void CopyFrom(SaveGameLeaderboardEntry other)
	{
		m_iconName = other.m_iconName;
		m_playerName = other.m_playerName;
		m_score = other.m_score;
		m_difficulty = other.m_difficulty;
		m_extraData = other.m_extraData;
		m_isSubmitted = other.m_isSubmitted;
	}

	protected override void Save(Hashtable data)
	{
		data["icon_name"] = m_iconName;
		data["player_name"] = m_playerName;
		data["score"] = m_score;
		// The difficulty is stored as a number and read back with DifficultyFromInt.
		data["difficulty"] = (int)m_difficulty;
		data["extradata"] = m_extraData;
		data["is_submitted"] = m_isSubmitted;
	}

	protected override void Load(Hashtable data)
	{
		// A missing key falls back to an empty string, 0, or false, so the default difficulty
		// comes from DifficultyFromInt(0).
		m_iconName = HashtableUtils.GetString(data, "icon_name", string.Empty);
		m_playerName = HashtableUtils.GetString(data, "player_name", string.Empty);
		m_score = HashtableUtils.GetInt(data, "score", 0);
		m_difficulty = DifficultyUtils.DifficultyFromInt(HashtableUtils.GetInt(data, "difficulty", 0));
		m_extraData = HashtableUtils.GetString(data, "extradata", string.Empty);
		m_isSubmitted = HashtableUtils.GetBool(data, "is_submitted", false);
	}

	public override string ToString()
	{
		return m_iconName + ", \"" + m_playerName + "\", " + m_score + ", " + m_difficulty + ", " + m_isSubmitted;
	}

	#region IComparable

	/// <summary>
	/// This ordering is separate from SaveGameLeaderboard.Sort, which passes its own comparison. A
	/// higher score comes first here, whatever the leaderboard's Sorting is, and any object that is
	/// not an entry ranks before this one.
	/// </summary>
	public int CompareTo(object obj)
	{
		SaveGameLeaderboardEntry entry = obj as SaveGameLeaderboardEntry;
		if (entry == null)
			return 1;

		// Sort by score first.
		if (entry.m_score > m_score)
			return 1;
		else if (entry.m_score < m_score)
			return -1;

		// If the scores are equal, sort alphabetically by name.
		return entry.m_playerName.CompareTo(m_playerName);
	}

	#endregion
}
