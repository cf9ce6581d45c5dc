using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asks the server which players own the friend account ids of every linked account, merging
/// several accounts that resolve to the same player into one entry.
/// </summary>
public class OnlineTask_LookupAccountFriends : OnlineTask
{
	private List<OnlinePlayer> m_friendPlayers = new List<OnlinePlayer>();
	public List<OnlinePlayer> FriendPlayers { get { return m_friendPlayers; } }

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.LookupFriends; } }
	public override string Url { get { return "/players/lookupacc"; } }

	// Check if any accounts have friends
	public static bool DoesAnyAccountHaveFriends()
	{
		foreach (OnlineAccount account in OnlineAccount.Instances)
		{
			if (account.IsLinked && account.FriendAccountIds.Count > 0)
				return true;
		}

		return false;
	}
	/// <summary>
	/// Sends one entry per friend id per linked account. With no linked accounts the "players" list
	/// is sent empty.
	/// </summary>
	protected override Hashtable GetPostData()
	{
		ArrayList accounts = new ArrayList();

		foreach (OnlineAccount account in OnlineAccount.Instances)
		{
			// Only lookup for accounts that have linked

			if (account.IsLinked)
			{
				foreach (string accountId in account.FriendAccountIds)
				{
					Hashtable accountHashtable = new Hashtable();
					accountHashtable["acc_type"] = account.accountType;
					accountHashtable["acc_id"] = accountId;
					accounts.Add(accountHashtable);
				}
			}
		}

		Hashtable postData = new Hashtable();
		postData["players"] = accounts;
		return postData;
	}
	protected override void DoHandleRequestSuccess ()
	{
		try
		{
			ArrayList retArray = (ArrayList)ResultObj;
			// Cleared first so a repeated success replaces the previous result instead of
			// appending to it.
			m_friendPlayers.Clear();

			foreach (Hashtable friendHashtable in retArray)
			{
				// Entries that carry an error are skipped silently. Only a malformed response
				// aborts the whole task.
				if (string.IsNullOrEmpty(HashtableUtils.GetString(friendHashtable, "error", string.Empty)))
				{
					Hashtable playerHashtable = HashtableUtils.GetHashtable(friendHashtable, "player");
					string friendPlayerId = HashtableUtils.GetString(playerHashtable, "id", string.Empty);

					// The same player can come back once per linked account, so an existing entry
					// is reused and only gains another account.
					OnlinePlayer onlinePlayer = m_friendPlayers.Find(f => f.id == friendPlayerId);

					if (onlinePlayer == null)
					{
						onlinePlayer = new OnlinePlayer(playerHashtable);
						m_friendPlayers.Add(onlinePlayer);
					}

					string account_type = HashtableUtils.GetString(friendHashtable, "acc_type", string.Empty);
					string account_id = HashtableUtils.GetString(friendHashtable, "acc_id", string.Empty);

					// The account is matched by type. It is null when no local account of that
					// type exists.
					onlinePlayer.accounts.Add(new OnlinePlayer.AccountInfo() { account = OnlineAccount.Instances.Find(a => a.accountType == account_type), id = account_id });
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
		return base.ToString();
	}
}
