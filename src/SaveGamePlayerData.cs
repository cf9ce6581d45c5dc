using System.Collections;

/// <summary>
/// One challenge's progress. Value only grows through merges, and the two flags only move one way.
/// </summary>
public class SaveGameChallenge : SaveGameElement<SaveGameChallenge>
{
	public int value = 0;
	public bool isFinalised = false;
	public bool isNew = true;

	public SaveGameChallenge() {}

	protected override void CopyFrom(SaveGameChallenge other)
	{
		value = other.value;
		isNew = other.isNew;
		isFinalised = other.isFinalised;
	}

	/// <summary>
	/// Merging only moves progress forward: the higher value wins, "not new" wins over new, and
	/// finalised wins over not finalised. Returns true only when a field changed.
	/// </summary>
	protected override bool MergeFrom(SaveGameChallenge other)
	{
		bool merged = false;

		if (other.value > value)
		{
			value = other.value;
			merged = true;
		}

		if (!other.isNew && isNew)
		{
			isNew = false;
			merged = true;
		}

		if (other.isFinalised && !isFinalised)
		{
			isFinalised = true;
			merged = true;
		}

		return merged;
	}

	protected override void Save(Hashtable data)
	{
		data["value"] = value;
		data["is_new"] = isNew;
		data["is_finalised"] = isFinalised;
	}

	protected override void Load(Hashtable data)
	{
		// The unboxing cast requires the loaded value to be a boxed double. A boxed int here would
		// throw InvalidCastException, so the value is unboxed as double first and then truncated
		// to int.
		value = (int)(double)data["value"];
		isNew = (bool)data["is_new"];
		isFinalised = (bool)data["is_finalised"];
	}

	public override string ToString()
	{
		string str = value.ToString();
		if (isNew)
			str += " (new)";
		if (isFinalised)
			str += " *";
		return str;
	}
}

/// <summary>
/// One device's record. Identity is the pair of id and instanceId; coins, tokens and the
/// descriptive strings play no part in equality.
/// </summary>
public class SaveGameDevice : SaveGameElement<SaveGameDevice>, System.IEquatable<SaveGameDevice>
{
	public string id; // The logical devide id.
	public int instanceId = 0; // the object instance id.
	public int coins = 0;
	public int tokens = 0;
	public string playerName;
	public string deviceName;
	public string deviceModel;
	public string deviceOS;
	public string deviceStore;

	public SaveGameDevice() {}

	protected override void CopyFrom(SaveGameDevice other)
	{
		id = other.id;
		instanceId = other.instanceId;
		coins = other.coins;
		tokens = other.tokens;
		playerName = other.playerName;
		deviceName = other.deviceName;
		deviceModel = other.deviceModel;
		deviceOS = other.deviceOS;
		deviceStore = other.deviceStore;
	}

	protected override void Save(Hashtable data)
	{
		data["id"] = id;
		data["instance_id"] = instanceId;
		data["coins"] = coins;
		data["tokens"] = tokens;
		data["player_name"] = playerName;
		data["dev_name"] = deviceName;
		data["dev_model"] = deviceModel;
		data["dev_os"] = deviceOS;
		data["dev_store"] = deviceStore;
	}

	protected override void Load(Hashtable data)
	{
		// Missing keys fall back to empty strings and zero, so a partial table still loads without
		// throwing.
		id = HashtableUtils.GetString(data, "id", string.Empty);
		instanceId = HashtableUtils.GetInt(data, "instance_id", 0);
		coins = HashtableUtils.GetInt(data, "coins", 0);
		tokens = HashtableUtils.GetInt(data, "tokens", 0);
		playerName = HashtableUtils.GetString(data, "player_name", string.Empty);
		deviceName = HashtableUtils.GetString(data, "dev_name", string.Empty);
		deviceModel = HashtableUtils.GetString(data, "dev_model", string.Empty);
		deviceOS = HashtableUtils.GetString(data, "dev_os", string.Empty);
		deviceStore = HashtableUtils.GetString(data, "dev_store", string.Empty);
	}

	/// <summary>
	/// Only id and instanceId are compared. Two records for the same device with different coin
	/// counts are equal.
	/// </summary>
	public bool Equals(SaveGameDevice other)
	{
		return id == other.id && instanceId == other.instanceId;
	}

	/// <summary>
	/// Non-device objects fall back to reference equality from the base.
	/// </summary>
	public override bool Equals(object other)
	{
		if (other is SaveGameDevice)
			return Equals((SaveGameDevice)other);
		else
			return base.Equals(other);
	}

	public override string ToString()
	{
		return id + "-" + instanceId + ": " + coins + " coins, " + tokens + " tokens, " + playerName + ", " + deviceName + ", " + deviceModel + ", " + deviceOS + ", " + deviceStore;
	}
}

/// <summary>
/// A friend is identified only by id, and two friends with the same id are equal.
/// </summary>
public class SaveGameFriend : SaveGameElement<SaveGameFriend>, System.IEquatable<SaveGameFriend>
{
	public string id;

	public SaveGameFriend() {}

	protected override void CopyFrom(SaveGameFriend other)
	{
		id = other.id;
	}

	/// <summary>
	/// The other copy's id always replaces ours when they differ.
	/// </summary>
	protected override bool MergeFrom(SaveGameFriend other)
	{
		bool merged = false;

		if (other.id != id)
		{
			id = other.id;
			merged = true;
		}

		return merged;
	}

	protected override void Save(Hashtable data)
	{
		data["id"] = id;
	}

	protected override void Load(Hashtable data)
	{
		id = HashtableUtils.GetString(data, "id", string.Empty);
	}

	public bool Equals(SaveGameFriend other)
	{
		return id == other.id;
	}

	public override bool Equals(object other)
	{
		if (other is SaveGameFriend)
			return Equals((SaveGameFriend)other);
		else
			return base.Equals(other);
	}

	public override string ToString()
	{
		return id;
	}
}

/// <summary>
/// View and use state for one item. Flags only move from false to true through merges, and the
/// viewed-challenge count only grows.
/// </summary>
public class SaveGameItem : SaveGameElement<SaveGameItem>
{
	public SaveGameItem()
	{
		HasBeenViewed = false;
		ChallengesViewedCount = 0;
		HasBeenUsed = false;
		Count = 0;
	}

	public bool HasBeenViewed { get; set; }
	public int ChallengesViewedCount { get; set; }
	public bool HasBeenUsed { get; set; }
	public int Count { get; set; }

	protected override void CopyFrom(SaveGameItem other)
	{
		HasBeenViewed = other.HasBeenViewed;
		ChallengesViewedCount = other.ChallengesViewedCount;
		HasBeenUsed = other.HasBeenUsed;
		Count = other.Count;
	}

	/// <summary>
	/// Count is not merged here, so it keeps this copy's value.
	/// </summary>
	protected override bool MergeFrom(SaveGameItem other)
	{
		bool merged = false;

		// HasBeenUsed
		if (other.HasBeenUsed && !HasBeenUsed)
		{
			HasBeenUsed = true;
			merged = true;
		}

		// HasBeenViewed
		if (other.HasBeenViewed && !HasBeenViewed)
		{
			HasBeenViewed = true;
			merged = true;
		}

		// ChallengesViewedCount
		if (other.ChallengesViewedCount > ChallengesViewedCount)
		{
			ChallengesViewedCount = other.ChallengesViewedCount;
			merged = true;
		}

		return merged;
	}

	/// <summary>
	/// Count is not among the stored keys, so it stays at its constructor value of zero after Load.
	/// </summary>
	protected override void Save(Hashtable data)
	{
		data["viewed"] = HasBeenViewed;
		data["chal"] = ChallengesViewedCount;
		data["used"] = HasBeenUsed;
	}

	protected override void Load(Hashtable data)
	{
		HasBeenViewed = HashtableUtils.GetBool(data, "viewed", false);
		ChallengesViewedCount = HashtableUtils.GetInt(data, "chal", 0);
		HasBeenUsed = HashtableUtils.GetBool(data, "used", false);
	}

	public override string ToString()
	{
		string str = string.Empty;
		if (Count > 0)
			str += string.Format("count: {0} ", Count);

		// Items not yet viewed are tagged as new in the debug text.
		if (!HasBeenViewed)
			str += "[new] ";

		if (ChallengesViewedCount > 0)
			str += string.Format("({0}) ", ChallengesViewedCount);

		if (HasBeenUsed)
			str += " <used>";

		return str;
	}
}
