using UnityEngine;

/// <summary>
/// Base of the game's managers: the one live component of type T, reachable through Instance.
/// Instance is set in Awake and cleared in OnDestroy, so it tests false before the manager wakes
/// and after it is destroyed.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	/// <summary>
	/// The live instance, or null if none is awake.
	/// </summary>
	public static T Instance
	{
		get { return s_instance; }
	}

	protected virtual void Awake()
	{
		s_instance = this as T;
	}

	protected virtual void OnDestroy()
	{
		// Only clears if still current, so destroying an older instance does not clear a newer one.
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}
