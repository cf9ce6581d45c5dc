using UnityEngine;

/// <summary>
/// Adds the pad's push velocity, rotated into world space, to any actor entering the trigger.
/// </summary>
public class JumpPad : MonoBehaviour
{
	public Vector2 pushVelocity = new Vector2(0, 10);

	private void OnTriggerEnter2D(Collider2D collider)
	{
		Actor actor = collider.GetComponent<Actor>();

		if (actor)
		{
			actor.Velocity += (Vector2)transform.TransformDirection(pushVelocity);
		}

		// Destroyable objects that enter are destroyed as well, whether or not they are actors.
		AvalancheDestroyable destroyable = collider.GetComponent<AvalancheDestroyable>();

		if (destroyable)
		{
			destroyable.Destroy(collider.GetComponent<Player>());
		}
	}
}
