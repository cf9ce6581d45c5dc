/*
 * Ignites the player at the SuperBlue level on each enable and returns itself to the pool after
 * duration. When the last live instance is disabled, the player is doused only if still at
 * SuperBlue, so a level set meanwhile by something else is kept.
 */
using UnityEngine;

public class Powerup_SuperBlueBoost : Powerup
{
	private static int s_refCount				= 0;
	public float duration = 6f;


	private void Destroy()
	{
		Pool.Despawn(gameObject);
	}


	private void OnEnable()
	{
		++s_refCount;
		if (Player.Instance)
		{
			Player.Instance.Ignite(FlamePowerup.Level.SuperBlue);
		}
		Invoke("Destroy", duration);
	}


	private void OnDisable()
	{
		CancelInvoke();
		--s_refCount;
		if (s_refCount <= 0)
		{
			if (Player.Instance && Player.Instance.IgnitionLevel == FlamePowerup.Level.SuperBlue)
			{
				Player.Instance.Douse();
			}
		}
	}
}
