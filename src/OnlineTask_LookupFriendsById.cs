using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resolves an explicit list of player ids to player records.
/// </summary>
public class OnlineTask_LookupFriendsById : OnlineTask
{
	private List<string> m_playerIds;
	public List<string> PlayerIds { get { return m_playerIds; } }

	private List<OnlinePlayer> m_friendPlayers = new List<OnlinePlayer>();
	public List<OnlinePlayer> FriendPlayers { get { return m_friendPlayers; } }

	/// <summary>
	/// The list is held by reference, so changes the caller makes before the post data is built are
	/// included.
	/// </summary>
	public OnlineTask_LookupFriendsById(List<string> playerIds)
	{
		m_playerIds = playerIds;
	}

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.LookupFriendsById; } }
	public override string Url { get { return "/players/lookupid"; } }

	protected override Hashtable GetPostData ()
	{
		Hashtable postData = new Hashtable();
		postData["player_ids"] = new ArrayList(m_playerIds);

		return postData;
	}
	protected override void DoHandleRequestSuccess ()
	{
		try
		{
			ArrayList retArray = (ArrayList)ResultObj;
			// Cleared first so a repeated success replaces the previous result. Entries with an
			// error are dropped, so the result can be shorter than the id list.
			m_friendPlayers.Clear();

			foreach (Hashtable friendHashtable in retArray)
			{
				if (string.IsNullOrEmpty(HashtableUtils.GetString(friendHashtable, "error", string.Empty)))
				{
					Hashtable playerHashtable = HashtableUtils.GetHashtable(friendHashtable, "player");
					OnlinePlayer onlinePlayer = new OnlinePlayer(playerHashtable);

					m_friendPlayers.Add(onlinePlayer);
				}
			}

			Finish();
		}
		catch (Exception)
		{
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	public override string ToString()
	{
		return base.ToString() + string.Format(" - {0} player ids", m_playerIds.Count);
	}
}
