using UnityEngine;

/// <summary>
/// Base of the triggers that react to a player entering them. Subclasses override
/// OnPlayerTrigger; anything that enters without a Player component is ignored.
/// </summary>
public abstract class PlayerTrigger : MonoBehaviour
{
	protected virtual void OnPlayerTrigger(Player player)
	{
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		Player player = collider.GetComponent<Player>();

		if (player)
		{
			OnPlayerTrigger(player);
		}
	}
}
