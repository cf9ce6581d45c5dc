using UnityEngine;

/// <summary>
/// Pushes the player about with an acceleration whose direction wanders over time, scaled by
/// Strength (0 is none).
/// </summary>
public class DisorientAcceleration : MonoBehaviour
{
	public float acceleration = 20.0f;
	[Tooltip("How quickly the push changes direction")]
	public float frequency = 0.5f;

	public float Strength
	{
		set { m_strength = value; }
	}

	private float m_strength;

	private void FixedUpdate()
	{
		if (m_strength <= 0.0f || !Player.Instance)
		{
			return;
		}

		// Each axis swings at its own rate, so the push wanders instead of sweeping back and forth
		float t = Time.time * frequency * 2.0f * Mathf.PI;
		Vector2 direction = new Vector2(Mathf.Sin(t), Mathf.Sin(t * 1.618f + 1.0f));

		Actor actor = Player.Instance.Actor;
		actor.Velocity += direction * acceleration * m_strength * Time.fixedDeltaTime;
	}
}
