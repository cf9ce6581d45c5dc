using UnityEngine;

/// <summary>
/// Spins the wheel nodes found by name on the model, at a rate set by the physics max speed.
/// </summary>
public class CarVisuals : MonoBehaviour
{
	public float wheelRadius = 0.5f;
	public Vector3 rotationAxis = new Vector3(1, 0, 0);

	public string[] frontWheelNodes;
	public string[] rearWheelNodes;

	private Actor_Skier m_skier;
	private Transform[] m_frontWheelTransforms;
	private Transform[] m_rearWheelTransforms;

	/// <summary>
	/// Without a skier or model the wheel arrays stay null, and FixedUpdate would then fail if a
	/// skier is present.
	/// </summary>
	private void Start ()
	{
		m_skier = GetComponent<Actor_Skier>();

		if (!m_skier) return;

		if (!m_skier.model) return;

		m_frontWheelTransforms = new Transform[frontWheelNodes.Length];

		for (int i = 0; i < frontWheelNodes.Length; i++)
		{
			// FindNode may return null for a missing name, which would fail during rotation.
			m_frontWheelTransforms[i] = m_skier.model.FindNode(frontWheelNodes[i]);
		}

		m_rearWheelTransforms = new Transform[rearWheelNodes.Length];

		for (int i = 0; i < rearWheelNodes.Length; i++)
		{
			m_rearWheelTransforms[i] = m_skier.model.FindNode(rearWheelNodes[i]);
		}
	}

	
	private void FixedUpdate ()
	{
		if (!m_skier) return;

		// Angle per step is speed divided by radius, in degrees. For example, a maxSpeed of 10
		// with radius 0.5 gives 20 rad, about 1146 degrees per step. It uses maxSpeed, not the
		// current speed.
		Quaternion rot = Quaternion.AngleAxis((float)m_skier.basePhysics.maxSpeed/(float)wheelRadius * Mathf.Rad2Deg, rotationAxis);

		foreach (Transform xform in m_frontWheelTransforms)
		{
			xform.localRotation *= rot;
		}

		foreach (Transform xform in m_rearWheelTransforms)
		{
			xform.localRotation *= rot;
		}
	}
}
