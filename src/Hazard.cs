using UnityEngine;

/// <summary>
/// Something that hurts the player. A breakable object hits the player with its hazard when
/// broken; a hazard with its own trigger hits every player that enters it.
/// </summary>
public class Hazard : MonoBehaviour
{
	public string category;

	private void OnTriggerEnter2D(Collider2D collider)
	{
		Player player = collider.GetComponent<Player>();

		if (player)
		{
			player.Hit(this);
		}
	}
}
