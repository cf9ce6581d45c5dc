/*
 * On enable, if a player exists, damages them even while invulnerable and attaches an instance of
 * the effect to them.
 */
using UnityEngine;

public class Powerup_Slap : Powerup
{
	public GameObject effect;

	private void OnEnable()
	{
		if (Player.Instance)
		{
			Player.Instance.TakeDamage(Player.DamageFlags.IgnoreInvulnerability);
			TransformUtils.Instantiate(effect, Player.Instance.transform, false);
		}
	}


	private void OnDestroy()
	{
	}


	private void Update()
	{
	}
}
