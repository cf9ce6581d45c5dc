using UnityEngine;

/// <summary>
/// Bobs the object about the local position it had at Start, each axis on a sine wave of its own
/// phase. After each enable the motion blends in over startupDuration from wherever the object
/// was, so it never snaps. Subclasses add to the motion in LateUpdate.
/// </summary>
public class Hover : MonoBehaviour
{
	public Vector3 hoverMagnitude = new Vector3(0f, 10f, 0f);
	public float hoverFrequencyMin = 0.25f;
	public float hoverFrequencyMax = 0.5f;
	public float startupDuration = 1f;
	[Tooltip("Runs on real time, so it keeps moving while the game is paused")]
	public bool useRealTime;

	private Vector3 m_initialLocalPosition;
	private Vector3 m_startupLocalPosition;
	private Vector3 m_hoverOffset;
	private float m_hoverFrequency = 1f;
	private float m_enableTime;

	/// <summary>
	/// Scales the size of the motion (1 by default).
	/// </summary>
	public float MagnitudeScale { get; set; } = 1f;

	/// <summary>
	/// How far the motion has blended in since the last enable, from 0 to 1.
	/// </summary>
	public float StartupFactor
	{
		get { return startupDuration > 0f ? Mathf.Clamp01((CurrentTime - m_enableTime) / startupDuration) : 1f; }
	}

	private float CurrentTime
	{
		get { return useRealTime ? Time.realtimeSinceStartup : Time.time; }
	}

	protected virtual void Start()
	{
		m_initialLocalPosition = transform.localPosition;
	}

	protected virtual void OnEnable()
	{
		// A random phase per axis within one period, so the axes do not move in step.
		m_hoverFrequency = Random.Range(hoverFrequencyMin, hoverFrequencyMax);
		float period = 1f / m_hoverFrequency;
		m_hoverOffset.x = Random.Range(-period, period);
		m_hoverOffset.y = Random.Range(-period, period);
		m_hoverOffset.z = Random.Range(-period, period);

		m_startupLocalPosition = transform.localPosition;
		m_enableTime = CurrentTime;
	}

	protected virtual void LateUpdate()
	{
		float time = CurrentTime;
		Vector3 targetPosition = m_initialLocalPosition + new Vector3(
			Mathf.Sin((time + m_hoverOffset.x) * Mathf.PI * m_hoverFrequency) * hoverMagnitude.x * MagnitudeScale,
			Mathf.Sin((time + m_hoverOffset.y) * Mathf.PI * m_hoverFrequency) * hoverMagnitude.y * MagnitudeScale,
			Mathf.Sin((time + m_hoverOffset.z) * Mathf.PI * m_hoverFrequency) * hoverMagnitude.z * MagnitudeScale);

		transform.localPosition = Vector3.Lerp(m_startupLocalPosition, targetPosition, StartupFactor);
	}
}
