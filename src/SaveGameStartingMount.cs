using System.Collections;

/// <summary>
/// Starting mount state, keyed by Id. Like medals, merging never turns IsFinalised off.
/// </summary>
public class SaveGameStartingMount : SaveGameElement<SaveGameStartingMount> {
	public SaveGameStartingMount() {
		Id = string.Empty;
		IsFinalised = false;
	}
	
	public SaveGameStartingMount(string id) {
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

	protected override void CopyFrom(SaveGameStartingMount other) {
		Id = other.Id;
		IsFinalised = other.IsFinalised;
	}

	protected override bool MergeFrom(SaveGameStartingMount other) {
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
		// Direct casts throw if either key is missing.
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
