using UnityEngine;

public class GUIDragRotation : MonoBehaviour
{
	public Transform rotationNode;
	public ModelRenderer model;

	public float rotationFilter = 30.0f;
	public float rotationSpeedFilter = 5.0f;
	public float dragSensitivity = 360.0f;
	public float modelIdleDelay = 0.5f;
	public float rotationCumulativeDecay = 1000.0f;
	public float rotationCumulativeDizzyhreshold = 150.0f;

	private bool m_isDragging;
	private float m_rotation;
	private float m_rotationTarget;
	private float m_rotationSpeed;
	private float m_rotationCumulative;
	private float m_idleStartTime;

	private void OnDrag(Vector2 delta)
	{
		// The drag is scaled by screen width, so a full-width swipe turns the model by
		// dragSensitivity degrees (360 means one full turn) on any resolution.
		float relativeDelta = delta.x / Screen.width;
		float actualDelta = -relativeDelta * dragSensitivity;
		m_rotationTarget += actualDelta;

		// A zero frame time would divide by zero, so the speed is cleared in that case instead.
		if (Time.deltaTime > float.Epsilon)
		{
			m_rotationSpeed = actualDelta / Time.deltaTime;
		}
		else
		{
			m_rotationSpeed = 0.0f;
		}
	}

	private void OnPress(bool pressed)
	{
		m_isDragging = pressed;
	}

	private void Update()
	{
		// After release, the last drag speed decays toward zero while still moving the target,
		// which gives the spin its momentum.
		if (!m_isDragging)
		{
			m_rotationSpeed = Mathf.Lerp(m_rotationSpeed, 0.0f, rotationSpeedFilter * Time.deltaTime);
			m_rotationTarget += m_rotationSpeed * Time.deltaTime;
		}

		m_rotation = Mathf.LerpAngle(m_rotation, m_rotationTarget, rotationFilter * Time.deltaTime);
		rotationNode.localRotation = Quaternion.AngleAxis(m_rotation, Vector3.up);

		if (model != null)
		{
			// Fast spinning builds up this total faster than it decays by 1000 per second, and
			// once it passes the threshold the dizzy idle (4) plays.
			m_rotationCumulative += Mathf.Abs(m_rotationSpeed) * Time.deltaTime;
			m_rotationCumulative = Mathf.Max(0, m_rotationCumulative - rotationCumulativeDecay * Time.deltaTime);

			if (m_rotationCumulative > rotationCumulativeDizzyhreshold)
			{
				model.SetInteger("idle", 4);
			}
			else if (Time.realtimeSinceStartup >= m_idleStartTime)
			{
				// Random.Range with int arguments excludes the upper bound, so this picks idle 2
				// or 3 each frame after the delay.
				model.SetInteger("idle", UnityEngine.Random.Range(2, 4));
			}
		}
	}

	private void OnEnable()
	{
		m_rotationTarget = 0.0f;
		m_rotation = 0.0f;
		m_isDragging = false;
		m_idleStartTime = Time.realtimeSinceStartup + modelIdleDelay;

		if (model != null)
		{
			model.SetInteger("idle", 1);
		}
	}
}
