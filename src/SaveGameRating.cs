using System.Collections;

/// <summary>
/// Mission rating, where 0 means no rating. RequiresSubmit marks a value not yet sent to the
/// server.
/// </summary>
public class SaveGameRating : SaveGameElement<SaveGameRating> {
	const int InvalidValue = 0;

	int m_value;
	
	public SaveGameRating() {
		m_value        = InvalidValue;
		RequiresSubmit = false;
	}

	////
	
	public int Value {
		set {
			if (value != m_value) {
				m_value        = value;

				// Only take the latest rating
				RequiresSubmit = true;
			}
		}
		get { return m_value; }
	}

	public bool RequiresSubmit {
		get; set;
	}

	////

	protected override void CopyFrom(SaveGameRating other) {
		m_value  = other.m_value;
		RequiresSubmit = other.RequiresSubmit;
	}
	
	/// <summary>
	/// An unsubmitted local rating is kept unless the other copy is submitted, valid and different.
	/// A submitted local rating gives way to any unsubmitted one.
	/// </summary>
	protected override bool MergeFrom(SaveGameRating other) {
		if (RequiresSubmit) {
			// Local is unsubmitted, if the other is submitted and valid and different, we override and are no longer unsubmitted
			// Otherwise do nothing, keep local rating
			if (!other.RequiresSubmit && other.Value != InvalidValue && other.Value != Value) {
				m_value  = other.Value;
				RequiresSubmit = false;
				return true;
			}
		} else if (other.RequiresSubmit) {
			// Local is submitted, other is not so we override with other
			m_value          = other.Value;
			RequiresSubmit   = true;
			return true;
		}
		
		return false;
	}
	
	protected override void Save(Hashtable data) {
		data["value"]           = m_value;
		data["requires_submit"] = RequiresSubmit;
	}

	protected override void Load(Hashtable data) {
		m_value        = HashtableUtils.GetInt (data, "value",           InvalidValue);
		RequiresSubmit = HashtableUtils.GetBool(data, "requires_submit", false);
	}

	public override string ToString() {
		string text = m_value == InvalidValue ? "invalid" : m_value.ToString();
		if (RequiresSubmit) {
			text += " (not yet submitted)";
		}
		return text;
	}
}
