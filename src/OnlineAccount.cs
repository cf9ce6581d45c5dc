using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A platform sign-in account (one component per account type) that can be linked to the online
/// player. Linking signs in with the platform's service, then links the account on the server
/// through an OnlineTask_LinkAccount, which may meet a conflict with another player.
/// </summary>
public class OnlineAccount : MonoBehaviour
{
	private static List<OnlineAccount> s_instances = new List<OnlineAccount>();

	/// <summary>
	/// Every account component that has run Awake and is not destroyed.
	/// </summary>
	public static List<OnlineAccount> Instances { get { return s_instances; } }

	[Header("Account")]
	public string accountType;
	public string iconName;

	[Header("Features")]
	public string webPageUrl;
	public bool hasAccountHome;
	public bool hasAchievements;
	public bool hasLeaderboards;
	public bool hasQuests;

	private string m_accountId;
	private string m_accountName;
	private bool m_isLinked;
	private bool m_isProcessing;
	private bool m_hasError;
	private List<string> m_friendAccountIds = new List<string>();

	//--------------------------------------------------------------------------------
	// Properties
	//--------------------------------------------------------------------------------

	public string AccountId { get { return m_accountId; } }
	public string AccountName { get { return m_accountName; } }
	public bool IsLinked { get { return m_isLinked; } }

	/// <summary>
	/// True from the start of a sign-in until its link to the player has ended.
	/// </summary>
	public bool IsProcessing { get { return m_isProcessing; } }

	/// <summary>
	/// True when the last sign-in or link failed (not when the player called it off).
	/// </summary>
	public bool HasError { get { return m_hasError; } }

	/// <summary>
	/// Ids of the account's friends on the platform.
	/// </summary>
	public List<string> FriendAccountIds { get { return m_friendAccountIds; } }

	public bool CanShowWebPage { get { return !string.IsNullOrEmpty(webPageUrl); } }
	public bool CanShowAccountHome { get { return hasAccountHome; } }
	public bool CanShowAchievements { get { return hasAchievements; } }
	public bool CanShowLeaderboards { get { return hasLeaderboards; } }
	public bool CanShowQuests { get { return hasQuests; } }

	public bool CanShowLeaderboard(string missionId)
	{
		return hasLeaderboards && m_isLinked;
	}

	//--------------------------------------------------------------------------------
	// Linking
	//--------------------------------------------------------------------------------

	public void ManualLink()
	{
		if (m_isProcessing || m_isLinked)
			return;

		m_hasError = false;
		m_isProcessing = true;
		SignInService.SignIn(accountType, OnSignedIn);
	}

	/// <summary>
	/// Signs out of the platform; the account stays known to the server but is no longer used
	/// here.
	/// </summary>
	public void ManualUnlink()
	{
		if (m_isProcessing)
			return;

		SignInService.SignOut(accountType);
		Clear();
	}

	/// <summary>
	/// Links the account the device is already signed in with, if any (after a login).
	/// </summary>
	public void LinkSignedInAccount()
	{
		if (m_isProcessing)
			return;

		SignInAccount account = SignInService.GetSignedInAccount(accountType);
		if (account != null)
		{
			m_hasError = false;
			m_isProcessing = true;
			OnSignedIn(account);
		}
	}

	private void OnSignedIn(SignInAccount account)
	{
		if (account == null)
		{
			m_isProcessing = false;
			m_hasError = true;
			return;
		}

		m_accountId = account.id;
		m_accountName = account.name;
		m_friendAccountIds = new List<string>(account.friendIds);

		OnlineManager.Instance.AddTask(new OnlineTask_LinkAccount(this), OnLinkAccountTaskFinished);
	}

	private void OnLinkAccountTaskFinished(OnlineTask task)
	{
		m_isProcessing = false;

		if (task.LastResult == OnlineClient.Result.OK)
		{
			m_isLinked = true;
			OnlineManager.Instance.LoadFriends();
		}
		else
		{
			// Not linked: the device signs out again, so the account is offered as unlinked.
			m_hasError = task.LastResult != OnlineClient.Result.Aborted;
			SignInService.SignOut(accountType);
			Clear();
		}
	}

	private void Clear()
	{
		m_isLinked = false;
		m_accountId = null;
		m_accountName = null;
		m_friendAccountIds.Clear();
	}

	//--------------------------------------------------------------------------------
	// Platform pages
	//--------------------------------------------------------------------------------

	public void ShowLeaderboard(string missionId)
	{
		SignInService.Show(accountType, "leaderboard", missionId);
	}

	public void ShowLeaderboards()
	{
		SignInService.Show(accountType, "leaderboards");
	}

	public void ShowAchievements()
	{
		SignInService.Show(accountType, "achievements");
	}

	public void ShowQuests()
	{
		SignInService.Show(accountType, "quests");
	}

	public void ShowAccountHome()
	{
		SignInService.Show(accountType, "home");
	}

	public void ShowWebPage()
	{
		Application.OpenURL(webPageUrl);
	}

	//--------------------------------------------------------------------------------

	private void Awake()
	{
		s_instances.Add(this);
	}

	private void OnDestroy()
	{
		s_instances.Remove(this);
	}
}
