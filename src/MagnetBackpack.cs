using UnityEngine;

/// <summary>
/// Magnet worn by the player while a coin magnet is active. It rides on the player's backpack
/// node (or the player itself) and pulls in every collectable affected by magnets within radius.
/// </summary>
public class MagnetBackpack : MonoBehaviour
{
	public float radius = 10.0f;

	private void LateUpdate()
	{
		Player player = Player.Instance;

		if (BackpackNode.Instance)
		{
			transform.position = BackpackNode.Instance.transform.position;
			transform.rotation = BackpackNode.Instance.transform.rotation;
		}
		else if (player)
		{
			transform.position = player.transform.position;
		}

		if (!player)
		{
			return;
		}

		foreach (Collider2D collider in Physics2D.OverlapCircleAll(transform.position, radius))
		{
			Collectable collectable = collider.GetComponent<Collectable>();

			if (collectable && collectable.affectedByMagnet && !collectable.IsAttractedToPlayer)
			{
				collectable.AttractToPlayer();
			}
		}
	}
}
