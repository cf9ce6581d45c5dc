/*
 * Sets the starting velocity on enable. Each physics step, an impulse equal to mass times the
 * velocity gap removes any speed above maxSpeed and keeps the direction.
 */
using UnityEngine;

public class Train : MonoBehaviour
{
	public Vector2 initialVelocity;
	public float maxSpeed = 40f;

	private Rigidbody2D m_rigidbody2D = null;

	private void Awake()
	{
		m_rigidbody2D = GetComponent<Rigidbody2D>();
	}

	private void OnEnable()
	{
		m_rigidbody2D.velocity = initialVelocity;
	}

	private void FixedUpdate()
	{
		float currentTargetSpeed = m_rigidbody2D.velocity.magnitude;
		currentTargetSpeed = Mathf.Min( maxSpeed, currentTargetSpeed );

		Vector2 targetVel = currentTargetSpeed * m_rigidbody2D.velocity.normalized;
		Vector2 forceDir = ( targetVel - m_rigidbody2D.velocity );
		// For example, at a speed of 50 with a cap of 40, forceDir is -10 along the motion, and
		// this impulse cuts speed by exactly 10. At or below the cap, forceDir is zero.
		m_rigidbody2D.AddForce( forceDir * m_rigidbody2D.mass, ForceMode2D.Impulse );
	}
}
