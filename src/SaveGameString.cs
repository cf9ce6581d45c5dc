using System;
using System.Collections;

/// <summary>
/// Keyed string value, equal and sorted by key. On merge, the entry with the strictly newer
/// timestamp wins.
/// </summary>
public class SaveGameString : SaveGameElement<SaveGameString>, IComparable, IEquatable<SaveGameString> {
	////

	public string key;
	public string value;
	public int    timestamp = 0;
	
	////
	
	public SaveGameString() {
	}

	////
	
	protected override void CopyFrom(SaveGameString other) {
		key       = other.key;
		value     = other.value;
		timestamp = other.timestamp;
	}

	protected override bool MergeFrom(SaveGameString other) {
		// Equal timestamps keep the local value, so a tie never counts as a change.
		if (other.timestamp > timestamp) {
			value     = other.value;
			timestamp = other.timestamp;
			return true;
		}
		
		return false;
	}
	
	protected override void Save(Hashtable data) {
		data["key"]       = key;
		data["value"]     = value;
		data["timestamp"] = timestamp;
	}

	protected override void Load(Hashtable data) {
		key       = HashtableUtils.GetString(data, "key",       string.Empty);
		value     = HashtableUtils.GetString(data, "value",     string.Empty);
		timestamp = HashtableUtils.GetInt   (data, "timestamp", 0);
	}

	public bool Equals(SaveGameString other) {
		return key == other.key;
	}
	
	public override bool Equals(object other) {
		return other is SaveGameString ? Equals((SaveGameString)other) : base.Equals(other);
	}
	
	public override int GetHashCode() {
		return key != null ? key.GetHashCode() : 0;
	}

	public int CompareTo(object obj) {
		if (obj == null) {
			return 1;
		}

		SaveGameString stringObj = obj as SaveGameString;
		if (stringObj == null) {
			return 1;
		}
		
		// Throws if this key is null. Objects of another type sort after this one.
		return key.CompareTo(stringObj.key);
	}

	public override string ToString() {
		return key + ": " + value + " (" + timestamp + ")";
	}
}
