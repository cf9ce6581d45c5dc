using UnityEngine;

/// <summary>
/// Base class for enemy behaviours. Subclasses override FixedUpdate and call the base.
/// </summary>
public class AI : MonoBehaviour
{
	protected virtual void FixedUpdate()
	{
	}
}
