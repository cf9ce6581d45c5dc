using UnityEngine;

[System.Serializable]
public class ModifiableFloat
{
	public delegate void CallbackDelegate(ref float val);

	[Tooltip("Addition modifiers are applied first")]
	public CallbackDelegate addCallback;
	[Tooltip("Multiply modifiers are applied second")]
	public CallbackDelegate multiplyCallback;

	[SerializeField]
	private float m_value;

	/// <summary>
	/// Addition callbacks run before multiplication ones: base 10, add +2, then multiply ×1.5 gives
	/// 18, not 17. All subscribers of one delegate run in subscription order on the same ref value.
	/// </summary>
	public float Value {
		get {
			var result = m_value;
			if (addCallback != null) {
				addCallback(ref result);
			}
			if (multiplyCallback != null) {
				multiplyCallback(ref result);
			}
			return result;
		}
	}

	/// <summary>
	/// Allows plain literals to be assigned to the field. Each conversion creates a new object with
	/// no callbacks attached.
	/// </summary>
	public static implicit operator ModifiableFloat(float val) {
		var result = new ModifiableFloat();
		result.m_value = val;
		return result;
	}

	public static implicit operator float(ModifiableFloat mod) {
		return mod.Value;
	}
}

[System.Serializable]
public class ModifiableInt
{
	public delegate void CallbackDelegate(ref int val);

	[Tooltip("Addition modifiers are applied first")]
	public CallbackDelegate addCallback;
	[Tooltip("Multiply modifiers are applied second")]
	public CallbackDelegate multiplyCallback;

	[SerializeField]
	private int m_value;

	public int Value {
		get {
			var result = m_value;
			if (addCallback != null) {
				addCallback(ref result);
			}
			if (multiplyCallback != null) {
				multiplyCallback(ref result);
			}
			return result;
		}
	}

	public static implicit operator ModifiableInt(int val) {
		var result = new ModifiableInt();
		result.m_value = val;
		return result;
	}

	public static implicit operator int(ModifiableInt mod) {
		return mod.Value;
	}
}

[System.Serializable]
public class ModifiableBool
{
	public delegate void CallbackDelegate(ref bool val);

	public CallbackDelegate callback;

	[SerializeField]
	private bool m_value;

	/// <summary>
	/// Subscribers that assign a constant overwrite each other, so the last one subscribed wins.
	/// </summary>
	public bool Value {
		get {
			var result = m_value;
			if (callback != null) {
				callback(ref result);
			}
			return result;
		}
	}

	public static implicit operator ModifiableBool(bool val) {
		var result = new ModifiableBool();
		result.m_value = val;
		return result;
	}

	public static implicit operator bool(ModifiableBool mod) {
		return mod.Value;
	}
}
