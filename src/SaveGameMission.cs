/*
 * Holds one mission's saved progress: its leaderboard, medals, starting mounts, best distance and
 * rating, keyed by a string id. The base class drives the protected overrides. Load reads the
 * fields from a Hashtable, and Save writes them back under the same keys. CopyFrom builds a copy
 * with its own lists, and MergeFrom folds another record into this one and reports whether
 * anything changed. Equality and hashing look only at the id, so records with different progress
 * but the same id compare equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class SaveGameMission : SaveGameElement<SaveGameMission>, IEquatable<SaveGameMission> {
	public SaveGameMission() {
		
	}
	
	/// <summary>
	/// The id has no public setter, so it is fixed here or replaced only by Load or CopyFrom.
	/// </summary>
	public SaveGameMission(string missionId, LeaderboardUnits units, LeaderboardSorting sorting) {
		m_id = missionId;

		m_leaderboard.Units   = units;
		m_leaderboard.Sorting = sorting;
	}

	////

	public SaveGameLeaderboard Leaderboard {
		get { return m_leaderboard; }
	}
	
	public List<SaveGameMedal> Medals {
		get { return m_medals; }
	}

	public List<SaveGameStartingMount> StartingMounts {
		get { return m_startingMounts; }
	}
	
	public int BestDistance {
		get { return m_bestDistance; }
		// Assigns directly, unlike MergeFrom, which only ever raises the best distance.
		set { m_bestDistance = value; } 
	}
	
	public int Rating {
		get { return m_rating.Value; }
		set { m_rating.Value = value; }
	}
	
	public bool RatingRequiresSubmit {
		get { return m_rating.RequiresSubmit; }
		set { m_rating.RequiresSubmit = value; }
	}
	
	public string Id {
		get { return m_id; }
	}

	////

	protected override void CopyFrom(SaveGameMission other) {
		m_id              = other.m_id;
		m_leaderboard     = other.m_leaderboard.Copy();

		m_medals          = new List<SaveGameMedal>();
		// The copy gets its own medal and mount objects, so changing one of them through the copy
		// leaves the source as it was.
		m_medals.AddRange(other.m_medals.ConvertAll(m => m.Copy()));

		m_startingMounts = new List<SaveGameStartingMount>();
		m_startingMounts.AddRange(other.m_startingMounts.ConvertAll(m => m.Copy()));
		
		m_bestDistance    = other.m_bestDistance;
		
		m_rating          = other.m_rating.Copy();
	}
	
	/// <summary>
	/// Medals and starting mounts are matched by Id. An entry found only in other is added as a
	/// copy unless its Id is null or empty, and a matched entry merges in place. The result is true
	/// when any step changed this record.
	/// </summary>
	protected override bool MergeFrom(SaveGameMission other) {
		bool modified = false;

		modified |= Leaderboard.Merge(other.Leaderboard);

		foreach (SaveGameMedal otherMedal in other.m_medals) {
			// Find returns the first medal with that Id, so any later duplicates in this list are
			// never merged.
			var medal = m_medals.Find((m) => { return m.Id == otherMedal.Id; } );
			if (medal == null) {
				if (!string.IsNullOrEmpty(otherMedal.Id)) {
					m_medals.Add(otherMedal.Copy());
					modified = true;
				}
			} else {
				modified |= medal.Merge(otherMedal);
			}
		}
		
		foreach (SaveGameStartingMount otherStartingMount in other.m_startingMounts) {
			var startingMount = m_startingMounts.Find((m) => { return m.Id == otherStartingMount.Id; } );
			if (startingMount == null) {
				if (!string.IsNullOrEmpty(otherStartingMount.Id)) {
					m_startingMounts.Add(otherStartingMount.Copy());
					modified = true;
				}
			} else {
				modified |= startingMount.Merge(otherStartingMount);
			}
		}
		
		// Keeps the larger distance: with 350 here and 420 in other, this becomes 420 and modified
		// is set; with 300 in other, nothing changes.
		if (other.m_bestDistance > m_bestDistance) {
			modified        = true;
			m_bestDistance = other.m_bestDistance;
		}

		modified |= m_rating.Merge(other.m_rating);

		return modified;
	}

	/// <summary>
	/// These keys must stay in step with the ones Load reads.
	/// </summary>
	protected override void Save(Hashtable data) {
		data["id"]              = m_id;
		data["leaderboard"]     = Leaderboard.ToHashtable();
		data["medals"]          = SaveGameUtils.ListToArrayList(m_medals);
		data["starting_mounts"] = SaveGameUtils.ListToArrayList(m_startingMounts);
		data["best_distance"]   = m_bestDistance;
		data["rating"]          = m_rating.ToHashtable();
	}

	protected override void Load(Hashtable data) {
		// A missing id becomes an empty string, and a missing best_distance below becomes 0.
		m_id    = HashtableUtils.GetString(data, "id", string.Empty);
			
		m_leaderboard.FromHashtable(HashtableUtils.GetHashtable(data, "leaderboard"));

		SaveGameUtils.ListFromArrayList(m_medals,         HashtableUtils.GetArrayList(data, "medals"));
		SaveGameUtils.ListFromArrayList(m_startingMounts, HashtableUtils.GetArrayList(data, "starting_mounts"));

		m_bestDistance = HashtableUtils.GetInt(data, "best_distance", 0);
		m_rating.FromHashtable(HashtableUtils.GetHashtable(data, "rating"));
	}

	public bool Equals(SaveGameMission other) {
		// Only ids are compared, so leaderboard, medals, distance and rating play no part.
		return m_id == other.m_id;
	}
	
	public override bool Equals(object other) {
		if (other is SaveGameMission) {
			return Equals((SaveGameMission)other);
		}
		// Objects that are not missions are left to the base class's Equals.
		return base.Equals(other);
	}
	
	public override int GetHashCode() {
		// A null id hashes to 0, which keeps this consistent with Equals, since two null ids
		// compare equal.
		return m_id != null ? m_id.GetHashCode() : 0;
	}

	/// <summary>
	/// Builds an indented text dump: the id line, the leaderboard's own text, then the medal and
	/// mount sections with each entry indented four spaces, or "&lt;no entries&gt;" when a list is
	/// empty.
	/// </summary>
	public override string ToString() {
		StringBuilder stringBuilder = new StringBuilder();

		stringBuilder.Append(m_id).Append(":\n");

		stringBuilder.Append(Leaderboard.ToString());
		
		stringBuilder.Append("  ").Append("[Medals]\n");
		if (m_medals.Count > 0) {
			foreach (var medal in m_medals) {
				stringBuilder.Append("  ").Append("  ").Append(medal.ToString()).Append('\n');
			}
		} else {
			stringBuilder.Append("  ").Append("  ").Append("<no entries>").Append('\n');
		}
		
		stringBuilder.Append("  ").Append("[Starting Mounts]\n");
		if (m_startingMounts.Count > 0) {
			foreach (var startingMount in m_startingMounts) {
				stringBuilder.Append("  ").Append("  ").Append(startingMount.ToString()).Append('\n');
			}
		} else {
			stringBuilder.Append("  ").Append("  ").Append("<no entries>").Append('\n');
		}
		
		stringBuilder.Append("  ").Append("[Best Distance] ").Append(m_bestDistance.ToString()).Append('\n');
		stringBuilder.Append("  ").Append("[Rating] ").Append(m_rating.ToString()).Append('\n');

		return stringBuilder.ToString();
	}

	////

	SaveGameLeaderboard   m_leaderboard   = new SaveGameLeaderboard();
	List<SaveGameMedal>   m_medals        = new List<SaveGameMedal>();
	List<SaveGameStartingMount>   m_startingMounts        = new List<SaveGameStartingMount>();

	/// <summary>
	/// The Rating and RatingRequiresSubmit properties read and write through this object.
	/// </summary>
	public SaveGameRating m_rating        = new SaveGameRating();

	string m_id;
	int    m_bestDistance;
}
