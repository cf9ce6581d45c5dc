using System;
using System.Collections;
using System.Text;

/// <summary>
/// A reward waiting to be granted, identified only by its transaction id for equality, hashing and
/// merging.
/// </summary>
public class SaveGamePendingReward : SaveGameElement<SaveGamePendingReward>, IEquatable<SaveGamePendingReward> {
	////

	public String transactionId = string.Empty;
	public String itemName      = string.Empty;
	public int    itemCount     = 0;
	public String reason        = string.Empty;

	////
	
	public SaveGamePendingReward() {
	}

	////
	
	protected override void CopyFrom(SaveGamePendingReward other) {
		transactionId = other.transactionId;
		itemName      = other.itemName;
		itemCount     = other.itemCount;
		reason        = other.reason;
	}
	
	/// <summary>
	/// When the ids match, the other copy's payload replaces this one whenever any field differs.
	/// No field is kept by preference.
	/// </summary>
	protected override bool MergeFrom(SaveGamePendingReward other) {
		if (transactionId != other.transactionId) {
			return false;
		} else if (itemName != other.itemName || itemCount != other.itemCount || reason != other.reason) {
			 itemName  = other.itemName;
			 itemCount = other.itemCount;
			 reason    = other.reason;
			 
			 return true;
		}

		return false;
	}
	
	protected override void Save(Hashtable data) {
		data["transaction_id"] = transactionId;
		
		// Empty or zero fields are left out of the saved data. Load restores them as empty string
		// and 0.
		if (!string.IsNullOrEmpty(itemName)) {
			data["item_name"] = itemName;
		}

		if (itemCount != 0) {
			data["item_count"] = itemCount;
		}
		
		if (!string.IsNullOrEmpty(reason)) {
			data["reason"] = reason;
		}
	}

	/// <summary>
	/// Carries only the transaction id, without item, count or reason.
	/// </summary>
	public Hashtable ToHashtableWithoutPayload() {
		Hashtable hashtable = new Hashtable();
		hashtable["transaction_id"] = transactionId;
		
		return hashtable;
	}

	protected override void Load(Hashtable data) {
		transactionId = HashtableUtils.GetString(data, "transaction_id", string.Empty);
		itemName      = HashtableUtils.GetString(data, "item_name",      string.Empty);
		itemCount     = HashtableUtils.GetInt   (data, "item_count",     0);
		reason        = HashtableUtils.GetString(data, "reason",         string.Empty);
	}
	
	public bool Equals(SaveGamePendingReward other) {
		return transactionId == other.transactionId;
	}
	
	public override bool Equals(object other) {
		return other is SaveGamePendingReward ? Equals((SaveGamePendingReward)other) : base.Equals(other);
	}
	
	public override int GetHashCode() {
		return transactionId != null ? transactionId.GetHashCode() : 0;
	}

	public override string ToString() {
		string payload = transactionId;
		if (!string.IsNullOrEmpty(itemName)) {
			payload += string.Format(", {0} {1}", itemName, itemCount);
		}

		if (!string.IsNullOrEmpty(reason)) {
			payload += string.Format(", {0}", reason);
		}
		
		return payload;
	}
}
