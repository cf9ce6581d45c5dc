using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A mission's leaderboard as the server ranks it, best first: the global top scores, or the
/// scores of the player and the player's friends. Load posts for it and reports through the
/// onLoaded callback given at construction.
/// </summary>
public class OnlineLeaderboard : ILeaderboard
{
	public const string LeaderboardUrl = "/scores/leaderboard";

	private string m_leaderboardId;
	private LeaderboardUnits m_units;
	private LeaderboardScope m_scope;
	private Action<OnlineLeaderboard, OnlineClient.Result> m_onLoaded;
	private List<ILeaderboardEntry> m_entries = new List<ILeaderboardEntry>();

	public OnlineLeaderboard(string leaderboardId, LeaderboardUnits units, LeaderboardScope scope, Action<OnlineLeaderboard, OnlineClient.Result> onLoaded)
	{
		m_leaderboardId = leaderboardId;
		m_units = units;
		m_scope = scope;
		m_onLoaded = onLoaded;
	}

	public string LeaderboardId { get { return m_leaderboardId; } }
	public LeaderboardScope Scope { get { return m_scope; } }
	public LeaderboardUnits Units { get { return m_units; } }
	/// <summary>
	/// The server sends the rows already ranked, best first.
	/// </summary>
	public LeaderboardSorting Sorting { get { return LeaderboardSorting.Descending; } }
	public int EntryCount { get { return m_entries.Count; } }

	private string Url
	{
		get { return StringUtils.Concat(LeaderboardUrl, "?lb_id=", m_leaderboardId, "&scope=", m_scope == LeaderboardScope.Friends ? "friends" : "global"); }
	}

	public ILeaderboardEntry GetEntry(int index)
	{
		return m_entries[index];
	}

	public void ForEach(Action<ILeaderboardEntry> action)
	{
		m_entries.ForEach(action);
	}

	public ILeaderboardEntry FindEntry(Predicate<ILeaderboardEntry> match)
	{
		return m_entries.Find(match);
	}

	/// <summary>
	/// The friends board sends the friends' player ids; the server adds the player's own row.
	/// </summary>
	public void Load()
	{
		Hashtable postData = new Hashtable();
		if (m_scope == LeaderboardScope.Friends)
		{
			ArrayList playerIds = new ArrayList();
			foreach (OnlinePlayer friend in OnlineManager.Instance.FriendPlayers)
				playerIds.Add(friend.id);
			postData["player_ids"] = playerIds;
		}

		OnlineClient.Instance.Post(Url, postData, OnRequestFinished);
	}

	/// <summary>
	/// Drops the rows and the client's cached answer, so the next Load asks the server again.
	/// </summary>
	public void ClearCachedData()
	{
		m_entries.Clear();
		OnlineClient.Instance.ClearCacheUrl(Url, false);
	}

	private void OnRequestFinished(OnlineClient.Result result, object resultObj, Dictionary<string, string> responseHeaders)
	{
		if (result == OnlineClient.Result.OK)
		{
			try
			{
				List<ILeaderboardEntry> entries = new List<ILeaderboardEntry>();
				foreach (Hashtable entryHashtable in HashtableUtils.GetArrayList((Hashtable)resultObj, "entries"))
					entries.Add(new OnlineLeaderboardEntry(entryHashtable));
				m_entries = entries;
			}
			catch (Exception)
			{
				result = OnlineClient.Result.UnexpectedResponse;
			}
		}

		if (m_onLoaded != null)
			m_onLoaded(this, result);
	}
}
