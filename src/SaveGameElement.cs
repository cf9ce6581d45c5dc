using System.Collections;

/// <summary>
/// Base of every part of the save game. A part is stored as a Hashtable (Save/Load), copied
/// (CopyFrom) and merged with another copy of itself (MergeFrom); the public members wrap these.
/// </summary>
public abstract class SaveGameElement<T> where T : SaveGameElement<T>, new()
{
	protected abstract void CopyFrom(T other);

	/// <summary>
	/// Takes what the other copy adds and returns whether anything changed. Parts without a merge
	/// rule keep their own values.
	/// </summary>
	protected virtual bool MergeFrom(T other)
	{
		return false;
	}

	protected abstract void Save(Hashtable data);

	protected abstract void Load(Hashtable data);

	//--------------------------------------------------------------------------------

	public Hashtable ToHashtable()
	{
		Hashtable data = new Hashtable();
		Save(data);
		return data;
	}

	public void FromHashtable(Hashtable data)
	{
		Load(data);
	}

	public T Copy()
	{
		T copy = new T();
		copy.CopyFrom((T)this);
		return copy;
	}

	public bool Merge(T other)
	{
		return MergeFrom(other);
	}
}
