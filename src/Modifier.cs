using UnityEngine;

/// <summary>
/// Subclasses must implement enable and disable, which is where they attach and detach their
/// effects.
/// </summary>
public abstract class Modifier : MonoBehaviour
{
#region Monobehaviour functions
	protected abstract void OnEnable();

	protected abstract void OnDisable();
#endregion
}
