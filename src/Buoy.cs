using System;
using UnityEngine;

/// <summary>
/// Follows the ocean surface under its starting x position, keeping height and tilt within the
/// configured limits.
/// </summary>
public class Buoy : MonoBehaviour
{
	public float maxHeightOffset = 10;
	public float maxAngleOffset = 30;
	public float heightFilter = 30;
	public float angleFilter = 30;

	public float centerOffset;
	public float centerRandomOffset;

	private Vector3 m_initialPosition;
	private Quaternion m_initialRotation;

	private float m_heightOffset;
	private float m_angleOffset;

	private float m_centerOffset;

	/// <summary>
	/// Position and rotation are captured on enable, so the ocean offsets never build up from
	/// earlier frames.
	/// </summary>
	private void OnEnable()
    {
		m_initialPosition = transform.position;
		m_initialRotation = transform.rotation;

		m_heightOffset = 0;
		m_angleOffset = 0;

        // The random part is rolled on every enable, so pooled buoys float at different heights.
        m_centerOffset = centerOffset + UnityEngine.Random.Range(0f, centerRandomOffset);
    }

    private void FixedUpdate()
    {
		if (Ocean.Instance)
		{
			Vector3 pos = m_initialPosition;
			float y = 0;
			Vector2 normal = Vector3.up;

			if (Ocean.Instance.GetHeightAndNormal(pos.x, ref y, ref normal))
			{
				float heightOffset = Mathf.Clamp(y-m_initialPosition.y, -maxHeightOffset, maxHeightOffset);

				// The lerp factor is heightFilter times deltaTime. With 30 at 0.02s steps that is
				// 0.6 per step, and above 1 it jumps straight to the target.
				m_heightOffset = Mathf.Lerp(m_heightOffset, heightOffset, heightFilter * Time.deltaTime);

				// The normal's tilt from vertical becomes a roll about z. For example, normal
				// (-0.5, 0.87) gives about 30 degrees.
				float angleOffset = Mathf.Clamp(Mathf.Atan2(-normal.x, normal.y)*Mathf.Rad2Deg, -maxAngleOffset, maxAngleOffset);

				m_angleOffset = Mathf.Lerp(m_angleOffset, angleOffset, angleFilter * Time.deltaTime);

				// Setup positions and rotations

				pos.y = m_initialPosition.y + m_heightOffset + m_centerOffset;
				transform.position = pos;

				transform.rotation = m_initialRotation * Quaternion.AngleAxis(m_angleOffset, Vector3.forward);
			}
		}
    }
}
