using UnityEngine;

/// <summary>
/// Turns a node of the model (its head) towards the point the main camera gives models to look
/// at, by no more than maxAngle, easing in and out as look-at is switched on and off. The turn is
/// laid over whatever pose the node has this frame.
/// </summary>
public class ModelLookNode : MonoBehaviour
{
	public Transform node;
	[Tooltip("Largest turn away from the node's own pose, in degrees")]
	public float maxAngle = 60.0f;
	public float filter = 8.0f;

	public bool IsLookAtEnabled
	{
		set { m_isLookAtEnabled = value; }
	}

	private bool m_isLookAtEnabled = true;
	private bool m_hasTarget;
	private bool m_snap;
	private Vector3 m_target;
	private float m_weight;
	private Quaternion m_baseRotation;
	private Quaternion m_appliedRotation;

	private void OnModelLookAtUpdated(Vector3 pos, bool snap)
	{
		m_target = pos;
		m_hasTarget = true;
		m_snap |= snap;
	}

	private void OnModelLookAtDisabled()
	{
		m_hasTarget = false;
	}

	private void Awake()
	{
		if (!node)
		{
			node = transform;
		}

		m_baseRotation = node.localRotation;
		m_appliedRotation = node.localRotation;
	}

	private void OnEnable()
	{
		MainCamera.ModelLookAtUpdated += OnModelLookAtUpdated;
		MainCamera.ModelLookAtDisabled += OnModelLookAtDisabled;
	}

	private void OnDisable()
	{
		MainCamera.ModelLookAtUpdated -= OnModelLookAtUpdated;
		MainCamera.ModelLookAtDisabled -= OnModelLookAtDisabled;

		node.localRotation = m_baseRotation;
		m_appliedRotation = m_baseRotation;
		m_weight = 0.0f;
	}

	private void LateUpdate()
	{
		// A rotation left as this wrote it was not animated this frame, so the turn goes over the
		// last pose instead of over itself.
		if (node.localRotation != m_appliedRotation)
		{
			m_baseRotation = node.localRotation;
		}

		float targetWeight = (m_isLookAtEnabled && m_hasTarget) ? 1.0f : 0.0f;
		m_weight = m_snap ? targetWeight : Mathf.Lerp(m_weight, targetWeight, Mathf.Clamp01(filter * Time.unscaledDeltaTime));
		m_snap = false;

		Quaternion parentRotation = node.parent ? node.parent.rotation : Quaternion.identity;
		Quaternion baseWorldRotation = parentRotation * m_baseRotation;
		Quaternion turn = Quaternion.identity;

		if (m_weight > 0.0f)
		{
			Vector3 forward = baseWorldRotation * Vector3.forward;
			Vector3 direction = m_target - node.position;
			float angle = Vector3.Angle(forward, direction);

			turn = Quaternion.FromToRotation(forward, direction);

			if (angle > maxAngle)
			{
				turn = Quaternion.Slerp(Quaternion.identity, turn, maxAngle / angle);
			}

			turn = Quaternion.Slerp(Quaternion.identity, turn, m_weight);
		}

		node.localRotation = Quaternion.Inverse(parentRotation) * turn * baseWorldRotation;
		m_appliedRotation = node.localRotation;
	}
}
