using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's link to its server: logs the device in, holds the player, the server's config and
/// news, the player's friends, and runs the OnlineTask queue one task at a time, most urgent
/// Priority first. Requests go through the OnlineClient on the same object.
/// </summary>
public class OnlineManager : Singleton<OnlineManager>
{
	public const string LoginUrl = "/players/login";
	public const string ConfigUrl = "/config";
	public const string NewsUrl = "/news";

	/// <summary>
	/// PlayerPrefs keys: the id this device generated for itself, and the id of the player it was
	/// last logged in as.
	/// </summary>
	public const string DeviceIdKey = "online_device_id";
	public const string LastPlayerIdKey = "online_last_player_id";

	/// <summary>
	/// LoadNews without force loads again only once this many seconds have passed.
	/// </summary>
	[Header("News")]
	public float newsRefreshInterval = 300f;

	//--------------------------------------------------------------------------------
	// Events
	//--------------------------------------------------------------------------------

	public System.Action LoggedIn;
	public System.Action ConfigChanged;
	public System.Action<OnlineClient.Result> NewsItemsLoaded;

	//--------------------------------------------------------------------------------
	// State
	//--------------------------------------------------------------------------------

	private static bool s_isGameUpdateRequiredForScores;

	private bool m_isLoggingIn;
	private bool m_isLoggedIn;
	private OnlineClient.Result m_lastLoginError = OnlineClient.Result.NotLoggedIn;

	private OnlinePlayer m_player;
	private string m_playerName;
	private string m_playerAvatar;

	private List<OnlinePlayer> m_friendPlayers = new List<OnlinePlayer>();
	private List<OnlinePlayer> m_idFriendPlayers = new List<OnlinePlayer>();
	private List<OnlinePlayer> m_accountFriendPlayers = new List<OnlinePlayer>();

	private Dictionary<string, bool> m_configFlags = new Dictionary<string, bool>();

	private List<OnlineNewsItem> m_newsItems = new List<OnlineNewsItem>();
	private bool m_isLoadingNews;
	private float m_newsLoadTime = float.MinValue;

	private List<OnlineTask> m_tasks = new List<OnlineTask>();
	private OnlineTask m_currentTask;

	//--------------------------------------------------------------------------------
	// Properties
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Set once the server has refused a score because the game is too old; score tasks then
	/// abort before posting.
	/// </summary>
	public static bool IsGameUpdateRequiredForScores { get { return s_isGameUpdateRequiredForScores; } }

	public bool IsLoggingIn { get { return m_isLoggingIn; } }
	public bool IsLoggedIn { get { return m_isLoggedIn; } }

	/// <summary>
	/// InProgress while logging in, OK after a login, else why the last login failed.
	/// </summary>
	public OnlineClient.Result LastLoginError { get { return m_lastLoginError; } }

	/// <summary>
	/// Id of the player this device was last logged in as, kept across sessions.
	/// </summary>
	public string LastPlayerId { get { return PlayerPrefs.GetString(LastPlayerIdKey); } }

	public OnlinePlayer Player { get { return m_player; } }

	/// <summary>
	/// Setting the name or avatar sends the profile to the server once logged in.
	/// </summary>
	public string PlayerName
	{
		get { return m_playerName; }
		set
		{
			m_playerName = value;
			UpdateProfile();
		}
	}

	public string PlayerAvatar
	{
		get { return m_playerAvatar; }
		set
		{
			m_playerAvatar = value;
			UpdateProfile();
		}
	}

	/// <summary>
	/// Players found from the save game's friend ids and from the linked accounts' friends, each
	/// once, the player excluded.
	/// </summary>
	public List<OnlinePlayer> FriendPlayers { get { return m_friendPlayers; } }

	public List<OnlineNewsItem> NewsItems { get { return m_newsItems; } }

	public OnlineTask CurrentTask { get { return m_currentTask; } }

	//--------------------------------------------------------------------------------
	// Login
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Starts logging in, unless logged in or logging in already.
	/// </summary>
	public void Init()
	{
		if (m_isLoggedIn || m_isLoggingIn)
			return;

		Login();
	}

	private void Login()
	{
		m_isLoggingIn = true;
		m_isLoggedIn = false;
		m_lastLoginError = OnlineClient.Result.InProgress;
		OnlineClient.Instance.SessionToken = null;

		Hashtable postData = new Hashtable();
		postData["device_id"] = GetDeviceId();
		postData["platform"] = PlatformUtils.TargetPlatform.ToString();
		postData["version"] = AppInfo.Version;

		OnlineClient.Instance.Post(LoginUrl, postData, OnLoginRequestFinished);
	}

	private void OnLoginRequestFinished(OnlineClient.Result result, object resultObj, Dictionary<string, string> responseHeaders)
	{
		if (result == OnlineClient.Result.OK)
		{
			try
			{
				Hashtable hashtable = (Hashtable)resultObj;
				OnlinePlayer player = new OnlinePlayer(HashtableUtils.GetHashtable(hashtable, "player"));
				string session = HashtableUtils.GetString(hashtable, "session", string.Empty);

				if (string.IsNullOrEmpty(player.id) || string.IsNullOrEmpty(session))
				{
					FailLogin(OnlineClient.Result.UnexpectedResponse);
					return;
				}

				OnlineClient.Instance.SessionToken = session;
				SetPlayer(player);
			}
			catch (Exception)
			{
				FailLogin(OnlineClient.Result.UnexpectedResponse);
				return;
			}

			// The config is part of logging in, so it is there whenever IsLoggedIn is.
			OnlineClient.Instance.Post(ConfigUrl, (Hashtable)null, OnConfigRequestFinished);
		}
		else
		{
			FailLogin(result);
		}
	}

	/// <summary>
	/// A config that fails to load leaves the previous one in place; the login still succeeds.
	/// </summary>
	private void OnConfigRequestFinished(OnlineClient.Result result, object resultObj, Dictionary<string, string> responseHeaders)
	{
		m_isLoggingIn = false;
		m_isLoggedIn = true;
		m_lastLoginError = OnlineClient.Result.OK;

		if (result == OnlineClient.Result.OK && resultObj is Hashtable)
		{
			ApplyConfig((Hashtable)resultObj);
		}

		OnLoggedIn();
	}

	private void FailLogin(OnlineClient.Result result)
	{
		m_isLoggingIn = false;
		m_isLoggedIn = false;
		m_lastLoginError = result;
		OnlineClient.Instance.SessionToken = null;
	}

	private void OnLoggedIn()
	{
		if (LoggedIn != null)
			LoggedIn();

		UpdateDevice();

		// Accounts already signed in on the device are linked to the player now.
		foreach (OnlineAccount account in OnlineAccount.Instances)
			account.LinkSignedInAccount();

		LoadFriends();
	}

	/// <summary>
	/// Makes another player the current one (an account link resolved to the account's player):
	/// as after a login, LoggedIn is raised and friends are looked up again.
	/// </summary>
	public void ChangePlayer(OnlinePlayer player, string session)
	{
		OnlineClient.Instance.SessionToken = session;
		SetPlayer(player);

		m_idFriendPlayers.Clear();
		m_accountFriendPlayers.Clear();
		RefreshFriendPlayers();

		if (LoggedIn != null)
			LoggedIn();

		LoadFriends();
	}

	/// <summary>
	/// Takes the player as the server sent it, name and avatar included.
	/// </summary>
	public void SetPlayer(OnlinePlayer player)
	{
		m_player = player;
		m_playerName = player.name;
		m_playerAvatar = player.avatar;

		PlayerPrefs.SetString(LastPlayerIdKey, player.id);
	}

	private static string GetDeviceId()
	{
		string deviceId = PlayerPrefs.GetString(DeviceIdKey);
		if (string.IsNullOrEmpty(deviceId))
		{
			deviceId = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(DeviceIdKey, deviceId);
		}
		return deviceId;
	}

	//--------------------------------------------------------------------------------
	// Profile & device
	//--------------------------------------------------------------------------------

	private void UpdateProfile()
	{
		if (m_player == null)
			return;

		if (FindTask<OnlineTask_UpdateProfile>() == null)
			AddTask(new OnlineTask_UpdateProfile(), OnUpdateProfileTaskFinished);
	}

	private void OnUpdateProfileTaskFinished(OnlineTask task)
	{
		if (task.LastResult == OnlineClient.Result.OK)
			SetPlayer(((OnlineTask_UpdateProfile)task).UpdatedPlayer);
	}

	/// <summary>
	/// Sends the device data (language, notification ids) to the server.
	/// </summary>
	public void UpdateDevice()
	{
		if (FindTask<OnlineTask_UpdateDevice>() == null)
			AddTask(new OnlineTask_UpdateDevice(), null);
	}

	//--------------------------------------------------------------------------------
	// Friends
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Looks up the save game's friends by id and the linked accounts' friends by account.
	/// </summary>
	public void LoadFriends()
	{
		if (SaveGameManager.IsInstantiated && SaveGameManager.Friends.Count > 0)
		{
			List<string> playerIds = SaveGameManager.Friends.ConvertAll(f => f.id);
			AddTask(new OnlineTask_LookupFriendsById(playerIds), OnLookupFriendsByIdTaskFinished);
		}

		if (OnlineTask_LookupAccountFriends.DoesAnyAccountHaveFriends())
		{
			AddTask(new OnlineTask_LookupAccountFriends(), OnLookupAccountFriendsTaskFinished);
		}
	}

	private void OnLookupFriendsByIdTaskFinished(OnlineTask task)
	{
		if (task.LastResult == OnlineClient.Result.OK)
		{
			m_idFriendPlayers = new List<OnlinePlayer>(((OnlineTask_LookupFriendsById)task).FriendPlayers);
			RefreshFriendPlayers();
		}
	}

	private void OnLookupAccountFriendsTaskFinished(OnlineTask task)
	{
		if (task.LastResult == OnlineClient.Result.OK)
		{
			m_accountFriendPlayers = new List<OnlinePlayer>(((OnlineTask_LookupAccountFriends)task).FriendPlayers);
			RefreshFriendPlayers();
		}
	}

	private void RefreshFriendPlayers()
	{
		m_friendPlayers.Clear();

		string playerId = m_player != null ? m_player.id : LastPlayerId;
		foreach (List<OnlinePlayer> players in new List<OnlinePlayer>[] { m_idFriendPlayers, m_accountFriendPlayers })
		{
			foreach (OnlinePlayer player in players)
			{
				if (player.id != playerId && m_friendPlayers.Find(f => f.id == player.id) == null)
					m_friendPlayers.Add(player);
			}
		}
	}

	//--------------------------------------------------------------------------------
	// Config
	//--------------------------------------------------------------------------------

	/// <summary>
	/// A flag the server's config turns on; false for any flag it does not name.
	/// </summary>
	public bool GetConfigFlag(string flag)
	{
		bool value;
		return !string.IsNullOrEmpty(flag) && m_configFlags.TryGetValue(flag, out value) && value;
	}

	/// <summary>
	/// Config: "flags" (name to bool), "ads" (for AdManager.SetConfig) and "items" (item name to
	/// its OnlineItemConfig; items it leaves out lose any previous config).
	/// </summary>
	private void ApplyConfig(Hashtable config)
	{
		m_configFlags.Clear();
		Hashtable flags = HashtableUtils.GetHashtable(config, "flags") ?? new Hashtable();
		foreach (DictionaryEntry entry in flags)
			m_configFlags[entry.Key.ToString()] = Convert.ToBoolean(entry.Value);

		Hashtable ads = HashtableUtils.GetHashtable(config, "ads");
		if (ads != null)
			AdManager.SetConfig(new OnlineAdsConfig(ads));

		if (ItemManager.Instance)
		{
			Hashtable items = HashtableUtils.GetHashtable(config, "items") ?? new Hashtable();
			foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
			{
				foreach (Item item in itemSet.items)
				{
					Hashtable itemConfig = items[item.name] as Hashtable;
					item.SetConfig(itemConfig != null ? new OnlineItemConfig(itemConfig) : null);
				}
			}
		}

		if (ConfigChanged != null)
			ConfigChanged();
	}

	//--------------------------------------------------------------------------------
	// News
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Loads the news, unless a load is running or, without force, the last one is recent.
	/// NewsItemsLoaded tells the result; a failed load keeps the previous items.
	/// </summary>
	public void LoadNews(bool force = false)
	{
		if (m_isLoadingNews)
			return;

		if (!force && Time.realtimeSinceStartup - m_newsLoadTime < newsRefreshInterval)
			return;

		m_isLoadingNews = true;
		OnlineClient.Instance.Post(NewsUrl, (Hashtable)null, OnNewsRequestFinished);
	}

	private void OnNewsRequestFinished(OnlineClient.Result result, object resultObj, Dictionary<string, string> responseHeaders)
	{
		m_isLoadingNews = false;

		if (result == OnlineClient.Result.OK)
		{
			try
			{
				List<OnlineNewsItem> newsItems = new List<OnlineNewsItem>();
				foreach (Hashtable itemHashtable in HashtableUtils.GetArrayList((Hashtable)resultObj, "items") ?? new ArrayList())
					newsItems.Add(new OnlineNewsItem(itemHashtable));

				m_newsItems = newsItems;
				m_newsLoadTime = Time.realtimeSinceStartup;
			}
			catch (Exception)
			{
				result = OnlineClient.Result.UnexpectedResponse;
			}
		}

		if (NewsItemsLoaded != null)
			NewsItemsLoaded(result);
	}

	//--------------------------------------------------------------------------------
	// Tasks
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Queues a task; onFinished (may be null) is called when it ends, however it ends.
	/// </summary>
	public void AddTask(OnlineTask task, Action<OnlineTask> onFinished)
	{
		task.Finished += OnTaskFinished;
		if (onFinished != null)
			task.Finished += onFinished;

		m_tasks.Add(task);
	}

	/// <summary>
	/// The first queued or running task of type T, or null.
	/// </summary>
	public T FindTask<T>() where T : OnlineTask
	{
		return m_tasks.Find(t => t is T) as T;
	}

	/// <summary>
	/// Aborts every queued or running task of type T; each one's listeners hear Aborted.
	/// </summary>
	public void RemoveAllTasks<T>() where T : OnlineTask
	{
		foreach (OnlineTask task in m_tasks.ToArray())
		{
			if (task is T)
				task.Abort(OnlineClient.Result.Aborted);
		}
	}

	/// <summary>
	/// Called by a task whose request failed: a refused session logs in again, a score refused
	/// for the game's version stops further scores.
	/// </summary>
	public void HandleRequestError(OnlineTask task)
	{
		Debug.LogWarning("Online request failed: " + task);

		switch (task.LastResult)
		{
			case OnlineClient.Result.GameUpdateRequiredForScores:
				s_isGameUpdateRequiredForScores = true;
				break;

			case OnlineClient.Result.NotLoggedIn:
				if (!m_isLoggingIn)
					Login();
				break;
		}
	}

	private void OnTaskFinished(OnlineTask task)
	{
		m_tasks.Remove(task);

		if (m_currentTask == task)
			m_currentTask = null;
	}

	/// <summary>
	/// Starts the most urgent queued task when none is running; not while logging in, so queued
	/// tasks go out with the new session.
	/// </summary>
	private void Update()
	{
		if (m_currentTask != null || m_isLoggingIn || m_tasks.Count == 0)
			return;

		OnlineTask nextTask = m_tasks[0];
		foreach (OnlineTask task in m_tasks)
		{
			if (task.Priority < nextTask.Priority)
				nextTask = task;
		}

		m_currentTask = nextTask;
		nextTask.Start();
	}

	//--------------------------------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();

		// The client may live on its own object; without one the manager brings its own.
		if (!OnlineClient.Instance)
			gameObject.AddComponent<OnlineClient>();
	}
}
