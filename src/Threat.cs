using UnityEngine;

/// <summary>
/// What chases the player down the slope. Only one is active: the last one woken is Instance.
/// The player dies once the threat contains them.
/// </summary>
public class Threat : MonoBehaviour
{
	[Tooltip("Also picks the warning widget shown for it")]
	public string category;
	public FXCameraShake cameraShake;
	[Tooltip("Offset from the threat of the point the camera looks at when following it")]
	public Vector3 cameraTargetOffset;

	public static Threat Instance { get; set; }

	public Vector3 GetCameraTarget()
	{
		return transform.position + cameraTargetOffset;
	}

	public virtual float GetDistanceToPoint(Vector3 point)
	{
		return Vector3.Distance(transform.position, point);
	}

	/// <summary>
	/// True if the position is caught by the threat. The base threat catches nothing.
	/// </summary>
	public virtual bool Contains(Vector3 position)
	{
		return false;
	}

	protected virtual void Awake()
	{
		Instance = this;
	}

	protected virtual void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
