using System.Collections;

/// <summary>
/// Medal state, keyed by Id. Merging only ever turns IsFinalised on, so a finalised medal stays
/// finalised after any sync.
/// </summary>
public class SaveGameMedal : SaveGameElement<SaveGameMedal> {
	public SaveGameMedal() {
		Id = string.Empty;
		IsFinalised = false;
	}
	
	public SaveGameMedal(string id) {
		Id = id;
		IsFinalised = false;
	}

	////

	public string Id {
		get; set;
	}
	
	public bool IsFinalised {
		get; set;
	}

	////

	protected override void CopyFrom(SaveGameMedal other) {
		Id = other.Id;
		IsFinalised = other.IsFinalised;
	}

	protected override bool MergeFrom(SaveGameMedal other) {
		if (other.Id != Id) {
			return false;
		}
		
		bool modified = false;
		
		if (other.IsFinalised && !IsFinalised) {
			IsFinalised = true;
			modified = true;
		}
		
		return modified;
	}

	protected override void Save(Hashtable data) {
		data["id"] = Id;
		data["is_finalised"] = IsFinalised;
	}

	protected override void Load(Hashtable data) {
		// Direct casts throw if "id" or "is_finalised" is missing or has another type, unlike the
		// defaulted reads used elsewhere.
		Id = (string)data["id"];
		IsFinalised = (bool)data["is_finalised"];
	}
	
	public override string ToString() {
		string text = "  " + Id;
		if (IsFinalised) {
			text += " *";
		}
		return text;
	}
}
