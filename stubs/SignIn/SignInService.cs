// Stand-in for the platforms' sign-in services (the accounts OnlineAccount links to the player):
// an account exists only when the device's setting (UseDeviceAccount, which the start passes on)
// or a test registers it, a sign-in succeeds only for a registered account, and the service's own
// pages are recorded instead of shown.
using System;
using System.Collections.Generic;

/// <summary>A platform account as the sign-in service reports it.</summary>
public class SignInAccount
{
	public string accountType;
	public string id;
	public string name;
	public List<string> friendIds = new List<string>();
}

public static class SignInService
{
	private static readonly Dictionary<string, SignInAccount> s_registered = new Dictionary<string, SignInAccount>();
	private static readonly Dictionary<string, SignInAccount> s_signedIn = new Dictionary<string, SignInAccount>();
	private static readonly List<string> s_shownPages = new List<string>();

	/// <summary>Pages asked for through Show, as "accountType:page[:id]".</summary>
	public static List<string> ShownPages { get { lock (s_shownPages) return new List<string>(s_shownPages); } }

	/// <summary>
	/// Test side: puts an account on the device for the service of accountType; signedIn tells
	/// whether the device is signed in to it already.
	/// </summary>
	public static SignInAccount Register(string accountType, string id, string name, bool signedIn, params string[] friendIds)
	{
		SignInAccount account = new SignInAccount { accountType = accountType, id = id, name = name, friendIds = new List<string>(friendIds) };
		lock (s_registered)
		{
			s_registered[accountType] = account;
			if (signedIn)
				s_signedIn[accountType] = account;
			else
				s_signedIn.Remove(accountType);
		}
		return account;
	}

	/// <summary>
	/// The device is signed in with the account the setting names: "type:id:name[:friendId,friendId...]".
	/// </summary>
	public static SignInAccount UseDeviceAccount(string setting)
	{
		string[] parts = setting.Split(':');
		if (parts.Length < 3)
			throw new ArgumentException("account setting: type:id:name[:friendId,...]");
		string[] friendIds = parts.Length > 3 ? parts[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
		return Register(parts[0], parts[1], parts[2], true, friendIds);
	}

	/// <summary>Test side: removes every account.</summary>
	public static void Reset()
	{
		lock (s_registered)
		{
			s_registered.Clear();
			s_signedIn.Clear();
		}
		lock (s_shownPages)
			s_shownPages.Clear();
	}

	/// <summary>The account the device is signed in with, or null.</summary>
	public static SignInAccount GetSignedInAccount(string accountType)
	{
		lock (s_registered)
		{
			SignInAccount account;
			return s_signedIn.TryGetValue(accountType, out account) ? account : null;
		}
	}

	/// <summary>Signs in with the registered account; the callback gets null when there is none.</summary>
	public static void SignIn(string accountType, Action<SignInAccount> callback)
	{
		SignInAccount account;
		lock (s_registered)
		{
			if (s_registered.TryGetValue(accountType, out account))
				s_signedIn[accountType] = account;
		}
		callback(account);
	}

	public static void SignOut(string accountType)
	{
		lock (s_registered)
			s_signedIn.Remove(accountType);
	}

	/// <summary>Opens one of the service's pages (achievements, leaderboards, quests, home).</summary>
	public static void Show(string accountType, string page, string id = null)
	{
		lock (s_shownPages)
			s_shownPages.Add(id == null ? accountType + ":" + page : accountType + ":" + page + ":" + id);
	}
}
