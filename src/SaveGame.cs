using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The whole save document: one player's progress, wallet and settings. Each part is a
/// SaveGameElement stored as a Hashtable; the document is written as JSON text, and numbers are
/// read back as doubles. Coins and tokens are never stored as totals: they are the sum of the
/// transactions (each applied once, by id) and of every device's own earnings, so two copies of
/// the document can be merged without counting anything twice.
/// </summary>
public class SaveGame
{
	/// <summary>
	/// PlayerPrefs key of the random number that tells this install's device record from the
	/// records of earlier installs on the same device.
	/// </summary>
	private const string DeviceInstanceIdKey = "savegame_device_instance_id";
	private string m_id = string.Empty;
	private bool m_isModified;

	private List<SaveGameTransaction> m_transactions = new List<SaveGameTransaction>();
	private List<SaveGameDevice> m_devices = new List<SaveGameDevice>();
	private Dictionary<string, SaveGameItem> m_items = new Dictionary<string, SaveGameItem>();
	private Dictionary<string, int> m_properties = new Dictionary<string, int>();
	private List<SaveGameString> m_strings = new List<SaveGameString>();
	private Dictionary<string, SaveGameChallenge> m_challenges = new Dictionary<string, SaveGameChallenge>();
	private List<SaveGameMission> m_missions = new List<SaveGameMission>();
	private List<SaveGameFriend> m_friends = new List<SaveGameFriend>();
	private List<string> m_recentPlayerNames = new List<string>();
	private List<string> m_viewedNewsItemIds = new List<string>();
	private List<SaveGamePendingReward> m_pendingRewards = new List<SaveGamePendingReward>();

	//--------------------------------------------------------------------------------
	// Document
	//--------------------------------------------------------------------------------

	public string Id
	{
		get { return m_id; }
	}

	public void SetId(string id)
	{
		SetModified(ref m_id, id);
	}

	/// <summary>
	/// True once anything changed since the last load, save or ClearIsModified.
	/// </summary>
	public bool IsModified
	{
		get { return m_isModified; }
	}

	public void ClearIsModified()
	{
		m_isModified = false;
	}

	/// <summary>
	/// Marks a change made outside the document's own calls, such as to a SaveGameItem got from
	/// GetItem.
	/// </summary>
	public void AddExternalModification()
	{
		m_isModified = true;
	}

	/// <summary>
	/// Reads the document from the file, replacing everything held. The file may be written by Save
	/// or hold CompressedBytes, as a download does. False when the file is missing (the document
	/// is left as it was) or cannot be read (the document is then left empty).
	/// </summary>
	public bool Load(string path)
	{
		if (!LoadFile(path) && !(SaveGameUtils.Restore(path) && LoadFile(path)))
		{
			return false;
		}

		m_isModified = false;
		return true;
	}

	/// <summary>
	/// Writes the document only when it has changed, and returns whether it wrote it.
	/// </summary>
	public bool Save(string path)
	{
		if (!m_isModified)
		{
			return false;
		}

		try
		{
			File.WriteAllText(path, ToJson(ToHashtable()));
		}
		catch (Exception e)
		{
			Debug.LogError("SaveGame: cannot write " + path + ": " + e.Message);
			return false;
		}

		SaveGameUtils.Backup(path);
		m_isModified = false;
		return true;
	}

	/// <summary>
	/// The document as gzipped JSON, as it is uploaded.
	/// </summary>
	public byte[] CompressedBytes
	{
		get
		{
			byte[] json = Encoding.UTF8.GetBytes(ToJson(ToHashtable()));
			using (MemoryStream stream = new MemoryStream())
			{
				using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
				{
					zip.Write(json, 0, json.Length);
				}
				return stream.ToArray();
			}
		}
	}

	/// <summary>
	/// Empties the document, id included.
	/// </summary>
	public void ClearAll()
	{
		m_id = string.Empty;
		m_transactions.Clear();
		m_devices.Clear();
		m_items.Clear();
		m_properties.Clear();
		m_strings.Clear();
		m_challenges.Clear();
		m_missions.Clear();
		m_friends.Clear();
		m_recentPlayerNames.Clear();
		m_viewedNewsItemIds.Clear();
		m_pendingRewards.Clear();
		m_isModified = true;
	}

	/// <summary>
	/// Merges a local copy into this one (a downloaded copy) through each part's Merge: parts only
	/// the local copy has are added, shared parts take what the local copy adds, and this device's
	/// own record is taken from the local copy. IsModified is set when anything changed.
	/// </summary>
	public void ApplyLocalChanges(SaveGame local)
	{
		int changes = 0;

		changes += SaveGameUtils.MergeList(m_transactions, local.m_transactions);
		changes += SaveGameUtils.MergeList(m_devices, local.m_devices);
		changes += TakeCurrentDevice(local);

		foreach (KeyValuePair<string, int> pair in local.m_properties)
		{
			// Properties are counters and flags that only grow, so the larger value wins.
			int value;
			if (!m_properties.TryGetValue(pair.Key, out value) || pair.Value > value)
			{
				m_properties[pair.Key] = pair.Value;
				++changes;
			}
		}

		changes += SaveGameUtils.MergeList(m_strings, local.m_strings);
		changes += SaveGameUtils.MergeDictionary(m_challenges, local.m_challenges);
		changes += SaveGameUtils.MergeDictionary(m_items, local.m_items);
		changes += SaveGameUtils.MergeList(m_missions, local.m_missions);
		changes += SaveGameUtils.MergeList(m_friends, local.m_friends);
		changes += MergeNames(m_recentPlayerNames, local.m_recentPlayerNames);
		changes += MergeNames(m_viewedNewsItemIds, local.m_viewedNewsItemIds);
		changes += SaveGameUtils.MergeList(m_pendingRewards, local.m_pendingRewards);

		// A reward already granted on either side is no longer pending.
		changes += m_pendingRewards.RemoveAll(r => HasTransaction(r.transactionId));

		if (changes > 0)
		{
			m_isModified = true;
		}
	}

	//--------------------------------------------------------------------------------
	// Coins & Tokens
	//--------------------------------------------------------------------------------

	public int Coins
	{
		get
		{
			int coins = 0;
			m_transactions.ForEach(t => coins += t.coins);
			m_devices.ForEach(d => coins += d.coins);
			return coins;
		}
	}

	public int Tokens
	{
		get
		{
			int tokens = 0;
			m_transactions.ForEach(t => tokens += t.tokens);
			m_devices.ForEach(d => tokens += d.tokens);
			return tokens;
		}
	}

	/// <summary>
	/// Adds coins under a transaction id, once: a second call with the same id does nothing. An
	/// empty id gets a new unique one.
	/// </summary>
	public void AddCoins(int coins, string transactionId)
	{
		AddTransaction(transactionId, "coins-", coins, 0, string.Empty, 0);
	}

	public void RemoveCoins(int coins)
	{
		AddCoinsToCurrentDevice(-coins);
	}

	public void AddTokens(int tokens, string transactionId)
	{
		AddTransaction(transactionId, "tokens-", 0, tokens, string.Empty, 0);
	}

	public void RemoveTokens(int tokens)
	{
		AddTokensToCurrentDevice(-tokens);
	}

	/// <summary>
	/// Coins earned in play go to this device's own record, which only this device changes.
	/// </summary>
	public void AddCoinsToCurrentDevice(int coins)
	{
		CurrentDevice.coins += coins;
		m_isModified = true;
	}

	public void AddTokensToCurrentDevice(int tokens)
	{
		CurrentDevice.tokens += tokens;
		m_isModified = true;
	}

	public bool HasTransaction(string transactionId)
	{
		return m_transactions.Exists(t => t.id == transactionId);
	}

	public string GenerateUniqueTransactionId(string prefix)
	{
		return prefix + Guid.NewGuid().ToString("N");
	}

	//--------------------------------------------------------------------------------
	// Items
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Pays coinCost for itemCount of the item, once per transaction id.
	/// </summary>
	public void BuyItem(int coinCost, string itemName, int itemCount, string transactionId)
	{
		AddTransaction(transactionId, "item-", -coinCost, 0, itemName, itemCount);
	}

	public void ConsumeItem(string itemName, int itemCount)
	{
		AddTransaction(string.Empty, "consume-", 0, 0, itemName, -itemCount);
	}

	/// <summary>
	/// The item's state, created when first asked for. Count is what the transactions hold of it.
	/// </summary>
	public SaveGameItem GetItem(string itemName)
	{
		SaveGameItem item;
		if (!m_items.TryGetValue(itemName, out item))
		{
			item = new SaveGameItem();
			m_items[itemName] = item;
		}

		int count = 0;
		foreach (SaveGameTransaction transaction in m_transactions)
		{
			if (transaction.itemName == itemName)
			{
				count += transaction.itemCount;
			}
		}
		item.Count = count;

		return item;
	}

	//--------------------------------------------------------------------------------
	// Properties & Strings
	//--------------------------------------------------------------------------------

	public void SetProperty(string key, int value)
	{
		int current;
		if (!m_properties.TryGetValue(key, out current) || current != value)
		{
			m_properties[key] = value;
			m_isModified = true;
		}
	}

	public int GetProperty(string key)
	{
		return GetProperty(key, 0);
	}

	public int GetProperty(string key, int defaultValue)
	{
		int value;
		return m_properties.TryGetValue(key, out value) ? value : defaultValue;
	}

	public bool HasProperty(string key)
	{
		return m_properties.ContainsKey(key);
	}

	public void DeleteProperty(string key)
	{
		if (m_properties.Remove(key))
		{
			m_isModified = true;
		}
	}

	/// <summary>
	/// Stamps the string with the current time, so the newer value wins a merge.
	/// </summary>
	public void SetString(string key, string value)
	{
		SaveGameString entry = m_strings.Find(s => s.key == key);
		if (entry == null)
		{
			entry = new SaveGameString();
			entry.key = key;
			m_strings.Add(entry);
		}
		else if (entry.value == value)
		{
			return;
		}

		entry.value = value;
		entry.timestamp = TimeUtils.GetCurrentUnixTimestamp();
		m_isModified = true;
	}

	public string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public string GetString(string key, string defaultValue)
	{
		SaveGameString entry = m_strings.Find(s => s.key == key);
		return (entry != null) ? entry.value : defaultValue;
	}

	public bool HasString(string key)
	{
		return m_strings.Exists(s => s.key == key);
	}

	public void DeleteString(string key)
	{
		if (m_strings.RemoveAll(s => s.key == key) > 0)
		{
			m_isModified = true;
		}
	}

	//--------------------------------------------------------------------------------
	// Challenges
	//--------------------------------------------------------------------------------

	public void SetChallengeValue(string challengeName, int value)
	{
		SetModified(ref GetChallenge(challengeName).value, value);
	}

	public int GetChallengeValue(string challengeName)
	{
		SaveGameChallenge challenge;
		return m_challenges.TryGetValue(challengeName, out challenge) ? challenge.value : 0;
	}

	public void SetChallengeIsNew(string challengeName, bool isNew)
	{
		SetModified(ref GetChallenge(challengeName).isNew, isNew);
	}

	/// <summary>
	/// A challenge never seen before is new.
	/// </summary>
	public bool GetChallengeIsNew(string challengeName)
	{
		SaveGameChallenge challenge;
		return m_challenges.TryGetValue(challengeName, out challenge) ? challenge.isNew : true;
	}

	public void SetChallengeIsFinalised(string challengeName, bool isFinalised)
	{
		SetModified(ref GetChallenge(challengeName).isFinalised, isFinalised);
	}

	public bool GetChallengeIsFinalised(string challengeName)
	{
		SaveGameChallenge challenge;
		return m_challenges.TryGetValue(challengeName, out challenge) ? challenge.isFinalised : false;
	}

	//--------------------------------------------------------------------------------
	// Missions, Medals & Starting Mounts
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Adds the mission's record, or gives an existing one the mission's current units and sorting.
	/// </summary>
	public void CreateMission(string missionId, LeaderboardUnits units, LeaderboardSorting sorting)
	{
		SaveGameMission mission = FindMission(missionId);
		if (mission == null)
		{
			m_missions.Add(new SaveGameMission(missionId, units, sorting));
			m_isModified = true;
		}
		else if (mission.Leaderboard.Units != units || mission.Leaderboard.Sorting != sorting)
		{
			mission.Leaderboard.Units = units;
			mission.Leaderboard.Sorting = sorting;
			mission.Leaderboard.SortAndTrim();
			m_isModified = true;
		}
	}

	/// <summary>
	/// Adds the medal's record to a created mission.
	/// </summary>
	public void CreateMedal(string missionId, string medalId)
	{
		SaveGameMission mission = FindMission(missionId);
		if (mission != null && mission.Medals.Find(m => m.Id == medalId) == null)
		{
			mission.Medals.Add(new SaveGameMedal(medalId));
			m_isModified = true;
		}
	}

	public void SetMedalIsFinalised(string missionId, string medalId, bool isFinalised)
	{
		CreateMedal(missionId, medalId);

		SaveGameMedal medal = FindMedal(missionId, medalId);
		if (medal != null && medal.IsFinalised != isFinalised)
		{
			medal.IsFinalised = isFinalised;
			m_isModified = true;
		}
	}

	public bool GetMedalIsFinalised(string missionId, string medalId)
	{
		SaveGameMedal medal = FindMedal(missionId, medalId);
		return (medal != null) ? medal.IsFinalised : false;
	}

	/// <summary>
	/// Adds the starting mount's record to a created mission when it has none yet.
	/// </summary>
	public void SetStartingMountIsFinalised(string missionId, string startingMountId, bool isFinalised)
	{
		SaveGameMission mission = FindMission(missionId);
		if (mission == null)
		{
			return;
		}

		SaveGameStartingMount startingMount = mission.StartingMounts.Find(m => m.Id == startingMountId);
		if (startingMount == null)
		{
			startingMount = new SaveGameStartingMount(startingMountId);
			mission.StartingMounts.Add(startingMount);
			m_isModified = true;
		}

		if (startingMount.IsFinalised != isFinalised)
		{
			startingMount.IsFinalised = isFinalised;
			m_isModified = true;
		}
	}

	public bool GetStartingMountIsFinalised(string missionId, string startingMountId)
	{
		SaveGameMission mission = FindMission(missionId);
		SaveGameStartingMount startingMount = (mission != null) ? mission.StartingMounts.Find(m => m.Id == startingMountId) : null;
		return (startingMount != null) ? startingMount.IsFinalised : false;
	}

	//--------------------------------------------------------------------------------
	// Ratings
	//--------------------------------------------------------------------------------

	/// <summary>
	/// 0 when the mission has not been rated.
	/// </summary>
	public int GetMissionRating(string missionId)
	{
		SaveGameMission mission = FindMission(missionId);
		return (mission != null) ? mission.Rating : 0;
	}

	/// <summary>
	/// A new rating waits to be submitted, and is submitted straight away when logged in.
	/// </summary>
	public void SetMissionRating(string missionId, int rating)
	{
		SaveGameMission mission = FindMission(missionId);
		if (mission == null || mission.Rating == rating)
		{
			return;
		}

		mission.Rating = rating;
		m_isModified = true;

		if (IsLoggedIn)
		{
			OnlineManager.Instance.AddTask(new OnlineTask_SubmitMissionRating(missionId, rating), null);
		}
	}

	/// <summary>
	/// Only clears the wait when the submitted rating is still the current one.
	/// </summary>
	public void SetMissionRatingSubmitted(string missionId, int rating)
	{
		SaveGameMission mission = FindMission(missionId);
		if (mission != null && mission.Rating == rating && mission.RatingRequiresSubmit)
		{
			mission.RatingRequiresSubmit = false;
			m_isModified = true;
		}
	}

	public void SubmitMissionRatings()
	{
		foreach (SaveGameMission mission in m_missions)
		{
			if (mission.RatingRequiresSubmit && mission.Rating != 0)
			{
				OnlineManager.Instance.AddTask(new OnlineTask_SubmitMissionRating(mission.Id, mission.Rating), null);
			}
		}
	}

	//--------------------------------------------------------------------------------
	// Leaderboards & Best Distance
	//--------------------------------------------------------------------------------

	/// <summary>
	/// The mission's local leaderboard, or null when the mission has no record.
	/// </summary>
	public SaveGameLeaderboard GetLeaderboard(string missionId)
	{
		SaveGameMission mission = FindMission(missionId);
		return (mission != null) ? mission.Leaderboard : null;
	}

	/// <summary>
	/// Returns whether the entry made it onto the mission's leaderboard. An entry that did is
	/// submitted straight away when logged in.
	/// </summary>
	public bool AddLeaderboardEntry(string missionId, SaveGameLeaderboardEntry entry)
	{
		SaveGameLeaderboard leaderboard = GetLeaderboard(missionId);
		if (leaderboard == null)
		{
			return false;
		}

		leaderboard.AddEntry(entry);
		m_isModified = true;

		bool isOnBoard = false;
		leaderboard.ForEach(e => isOnBoard |= ReferenceEquals(e, entry));

		if (isOnBoard && IsLoggedIn)
		{
			OnlineManager.Instance.AddTask(new OnlineTask_SubmitHighScore(missionId, entry.Score, entry.Difficulty, entry.ExtraData), null);
		}

		return isOnBoard;
	}

	public void SetHighScoreSubmitted(string missionId, int score)
	{
		SaveGameLeaderboard leaderboard = GetLeaderboard(missionId);
		if (leaderboard == null)
		{
			return;
		}

		leaderboard.ForEach(delegate(ILeaderboardEntry e) {
			SaveGameLeaderboardEntry entry = (SaveGameLeaderboardEntry)e;
			if (entry.Score == score && !entry.IsSubmitted)
			{
				entry.IsSubmitted = true;
				m_isModified = true;
			}
		});
	}

	/// <summary>
	/// Submits every saved score not yet submitted.
	/// </summary>
	public void SubmitHighScores()
	{
		foreach (SaveGameMission mission in m_missions)
		{
			string missionId = mission.Id;
			mission.Leaderboard.ForEach(delegate(ILeaderboardEntry e) {
				SaveGameLeaderboardEntry entry = (SaveGameLeaderboardEntry)e;
				if (!entry.IsSubmitted)
				{
					OnlineManager.Instance.AddTask(new OnlineTask_SubmitHighScore(missionId, entry.Score, entry.Difficulty, entry.ExtraData), null);
				}
			});
		}
	}

	public void UpdateBestDistance(string missionId, int distance)
	{
		SaveGameMission mission = FindMission(missionId);
		if (mission != null && distance > mission.BestDistance)
		{
			mission.BestDistance = distance;
			m_isModified = true;
		}
	}

	public int GetBestDistance(string missionId)
	{
		SaveGameMission mission = FindMission(missionId);
		return (mission != null) ? mission.BestDistance : 0;
	}

	//--------------------------------------------------------------------------------
	// Friends, Recent Names & News
	//--------------------------------------------------------------------------------

	public List<SaveGameFriend> Friends
	{
		get { return m_friends; }
	}

	/// <summary>
	/// Friends are kept by id; the name is not stored.
	/// </summary>
	public void AddFriend(string playerId, string playerName)
	{
		if (!m_friends.Exists(f => f.id == playerId))
		{
			SaveGameFriend friend = new SaveGameFriend();
			friend.id = playerId;
			m_friends.Add(friend);
			m_isModified = true;
		}
	}

	public void RemoveFriend(string playerId)
	{
		if (m_friends.RemoveAll(f => f.id == playerId) > 0)
		{
			m_isModified = true;
		}
	}

	/// <summary>
	/// Most recent first.
	/// </summary>
	public List<string> RecentPlayerNames
	{
		get { return m_recentPlayerNames; }
	}

	public void AddRecentPlayerName(string playerName)
	{
		m_recentPlayerNames.Remove(playerName);
		m_recentPlayerNames.Insert(0, playerName);
		m_isModified = true;
	}

	public List<string> ViewedNewsItemIds
	{
		get { return m_viewedNewsItemIds; }
	}

	public void MarkNewsItemViewed(string newsItemId)
	{
		if (!m_viewedNewsItemIds.Contains(newsItemId))
		{
			m_viewedNewsItemIds.Add(newsItemId);
			m_isModified = true;
		}
	}

	//--------------------------------------------------------------------------------
	// Pending Rewards
	//--------------------------------------------------------------------------------

	public bool HasPendingRewards()
	{
		return m_pendingRewards.Count > 0;
	}

	/// <summary>
	/// The live list: RemovePendingReward shrinks it.
	/// </summary>
	public List<SaveGamePendingReward> GetPendingRewards()
	{
		return m_pendingRewards;
	}

	public bool HasPendingReward(string transactionId)
	{
		return m_pendingRewards.Exists(r => r.transactionId == transactionId);
	}

	/// <summary>
	/// A reward whose transaction has already been applied is not added again.
	/// </summary>
	public void AddPendingReward(string transactionId, string itemName, int itemCount, string reason)
	{
		if (HasPendingReward(transactionId) || HasTransaction(transactionId))
		{
			return;
		}

		SaveGamePendingReward reward = new SaveGamePendingReward();
		reward.transactionId = transactionId;
		reward.itemName = itemName;
		reward.itemCount = itemCount;
		reward.reason = reason;
		m_pendingRewards.Add(reward);
		m_isModified = true;
	}

	public void RemovePendingReward(string transactionId)
	{
		if (m_pendingRewards.RemoveAll(r => r.transactionId == transactionId) > 0)
		{
			m_isModified = true;
		}
	}

	//--------------------------------------------------------------------------------
	// Private
	//--------------------------------------------------------------------------------

	private static bool IsLoggedIn
	{
		get { return OnlineManager.Instance && OnlineManager.Instance.IsLoggedIn; }
	}

	private void AddTransaction(string transactionId, string prefix, int coins, int tokens, string itemName, int itemCount)
	{
		if (string.IsNullOrEmpty(transactionId))
		{
			transactionId = GenerateUniqueTransactionId(prefix);
		}
		else if (HasTransaction(transactionId))
		{
			return;
		}

		SaveGameTransaction transaction = new SaveGameTransaction();
		transaction.id = transactionId;
		transaction.coins = coins;
		transaction.tokens = tokens;
		transaction.itemName = itemName;
		transaction.itemCount = itemCount;
		m_transactions.Add(transaction);
		m_isModified = true;
	}

	/// <summary>
	/// This install's record, made on first use.
	/// </summary>
	private SaveGameDevice CurrentDevice
	{
		get
		{
			SaveGameDevice device = m_devices.Find(IsCurrentDevice);
			if (device == null)
			{
				device = new SaveGameDevice();
				device.id = SystemInfo.deviceUniqueIdentifier;
				device.instanceId = DeviceInstanceId;
				m_devices.Add(device);
			}

			device.playerName = SaveGameManager.LocalPlayerName;
			device.deviceName = SystemInfo.deviceName;
			device.deviceModel = SystemInfo.deviceModel;
			device.deviceOS = SystemInfo.operatingSystem;
			device.deviceStore = AppInfo.StoreName;
			return device;
		}
	}

	/// <summary>
	/// Matches this install's record: the device's id and the instance number kept in PlayerPrefs.
	/// </summary>
	private static Predicate<SaveGameDevice> IsCurrentDevice
	{
		get
		{
			string deviceId = SystemInfo.deviceUniqueIdentifier;
			int instanceId = DeviceInstanceId;
			return d => d.id == deviceId && d.instanceId == instanceId;
		}
	}

	private static int DeviceInstanceId
	{
		get
		{
			int instanceId = PlayerPrefs.GetInt(DeviceInstanceIdKey, 0);
			if (instanceId == 0)
			{
				instanceId = new System.Random().Next(1, int.MaxValue);
				PlayerPrefs.SetInt(DeviceInstanceIdKey, instanceId);
				PlayerPrefs.Save();
			}
			return instanceId;
		}
	}

	/// <summary>
	/// Only this device changes its own record, so the local copy's record replaces this one's.
	/// </summary>
	private int TakeCurrentDevice(SaveGame local)
	{
		Predicate<SaveGameDevice> isCurrentDevice = IsCurrentDevice;
		SaveGameDevice localDevice = local.m_devices.Find(isCurrentDevice);
		int index = m_devices.FindIndex(isCurrentDevice);
		if (localDevice == null || index < 0)
		{
			return 0;
		}

		SaveGameDevice device = m_devices[index];
		int changes = (device.coins != localDevice.coins || device.tokens != localDevice.tokens) ? 1 : 0;
		m_devices[index] = localDevice.Copy();
		return changes;
	}

	/// <summary>
	/// Sets the field, marking the document modified when the value changes.
	/// </summary>
	private void SetModified<T>(ref T field, T value)
	{
		if (!EqualityComparer<T>.Default.Equals(field, value))
		{
			field = value;
			m_isModified = true;
		}
	}

	private SaveGameChallenge GetChallenge(string challengeName)
	{
		SaveGameChallenge challenge;
		if (!m_challenges.TryGetValue(challengeName, out challenge))
		{
			challenge = new SaveGameChallenge();
			m_challenges[challengeName] = challenge;
			m_isModified = true;
		}
		return challenge;
	}

	private SaveGameMission FindMission(string missionId)
	{
		return m_missions.Find(m => m.Id == missionId);
	}

	private SaveGameMedal FindMedal(string missionId, string medalId)
	{
		SaveGameMission mission = FindMission(missionId);
		return (mission != null) ? mission.Medals.Find(m => m.Id == medalId) : null;
	}

	private static int MergeNames(List<string> names, List<string> otherNames)
	{
		int added = 0;
		foreach (string name in otherNames)
		{
			if (!names.Contains(name))
			{
				names.Add(name);
				++added;
			}
		}
		return added;
	}

	//--------------------------------------------------------------------------------
	// Stored Form
	//--------------------------------------------------------------------------------

	private Hashtable ToHashtable()
	{
		Hashtable properties = new Hashtable();
		foreach (KeyValuePair<string, int> pair in m_properties)
		{
			properties[pair.Key] = pair.Value;
		}

		Hashtable data = new Hashtable();
		data["id"] = m_id;
		data["transactions"] = SaveGameUtils.ListToArrayList(m_transactions);
		data["devices"] = SaveGameUtils.ListToArrayList(m_devices);
		data["items"] = SaveGameUtils.DictionaryToHashtable(m_items);
		data["properties"] = properties;
		data["strings"] = SaveGameUtils.ListToArrayList(m_strings);
		data["challenges"] = SaveGameUtils.DictionaryToHashtable(m_challenges);
		data["missions"] = SaveGameUtils.ListToArrayList(m_missions);
		data["friends"] = SaveGameUtils.ListToArrayList(m_friends);
		data["recent_player_names"] = new ArrayList(m_recentPlayerNames);
		data["viewed_news_item_ids"] = new ArrayList(m_viewedNewsItemIds);
		data["pending_rewards"] = SaveGameUtils.ListToArrayList(m_pendingRewards);
		return data;
	}

	private void FromHashtable(Hashtable data)
	{
		ClearAll();

		m_id = HashtableUtils.GetString(data, "id", string.Empty);
		SaveGameUtils.ListFromArrayList(m_transactions, HashtableUtils.GetArrayList(data, "transactions"));
		SaveGameUtils.ListFromArrayList(m_devices, HashtableUtils.GetArrayList(data, "devices"));
		SaveGameUtils.DictionaryFromHashtable(m_items, HashtableUtils.GetHashtable(data, "items"));
		foreach (DictionaryEntry pair in HashtableUtils.GetHashtable(data, "properties"))
		{
			m_properties[(string)pair.Key] = Convert.ToInt32(pair.Value);
		}
		SaveGameUtils.ListFromArrayList(m_strings, HashtableUtils.GetArrayList(data, "strings"));
		SaveGameUtils.DictionaryFromHashtable(m_challenges, HashtableUtils.GetHashtable(data, "challenges"));
		SaveGameUtils.ListFromArrayList(m_missions, HashtableUtils.GetArrayList(data, "missions"));
		SaveGameUtils.ListFromArrayList(m_friends, HashtableUtils.GetArrayList(data, "friends"));
		foreach (object name in HashtableUtils.GetArrayList(data, "recent_player_names"))
		{
			m_recentPlayerNames.Add((string)name);
		}
		foreach (object id in HashtableUtils.GetArrayList(data, "viewed_news_item_ids"))
		{
			m_viewedNewsItemIds.Add((string)id);
		}
		SaveGameUtils.ListFromArrayList(m_pendingRewards, HashtableUtils.GetArrayList(data, "pending_rewards"));
	}

	private bool LoadFile(string path)
	{
		if (!File.Exists(path))
		{
			return false;
		}

		try
		{
			FromHashtable((Hashtable)FromJson(JToken.Parse(ReadText(File.ReadAllBytes(path)))));
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("SaveGame: cannot read " + path + ": " + e.Message);
			ClearAll();
			return false;
		}
	}

	/// <summary>
	/// Gzipped text (CompressedBytes) is told from plain text by the gzip header.
	/// </summary>
	private static string ReadText(byte[] bytes)
	{
		if (bytes.Length < 2 || bytes[0] != 0x1f || bytes[1] != 0x8b)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		using (GZipStream zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}

	private static string ToJson(Hashtable data)
	{
		return JsonConvert.SerializeObject(data, Formatting.Indented);
	}

	/// <summary>
	/// JSON objects become Hashtables and arrays ArrayLists; every number becomes a double.
	/// </summary>
	private static object FromJson(JToken token)
	{
		switch (token.Type)
		{
		case JTokenType.Object:
			Hashtable table = new Hashtable();
			foreach (JProperty property in ((JObject)token).Properties())
			{
				table[property.Name] = FromJson(property.Value);
			}
			return table;
		case JTokenType.Array:
			ArrayList list = new ArrayList();
			foreach (JToken item in (JArray)token)
			{
				list.Add(FromJson(item));
			}
			return list;
		case JTokenType.Integer:
		case JTokenType.Float:
			return token.Value<double>();
		case JTokenType.Boolean:
			return token.Value<bool>();
		case JTokenType.Null:
			return null;
		default:
			return token.Value<string>();
		}
	}
}
