/*
 * Flips the camera vertically for a duration. A static count shared by all live instances plays
 * the enable sound only for the first one, and unflips the camera and plays the disable sound only
 * when the last one is disabled.
 */
using UnityEngine;

public class Powerup_Flip : Powerup
{
	private static int s_refCount				= 0;
	public Sound soundOnEnable;
	public Sound soundOnDisable;
	public float duration				= 5f;


	private void PlayEnableSound()
	{
		SoundManager.Instance.PlaySound(soundOnEnable, SoundGroup.UI);
	}


	private void Destroy()
	{
		Pool.Despawn(gameObject);
	}


	private void OnEnable()
	{
		++s_refCount;
		MainCamera.Instance.FlipVertical = true;
		if (s_refCount == 1)
		{
			Invoke("PlayEnableSound", 0f);
		}
		// Each instance returns itself to the pool after duration; CancelInvoke in OnDisable drops
		// any pending call.
		Invoke("Destroy", duration);
	}


	private void OnDisable()
	{
		CancelInvoke();
		--s_refCount;
		if (s_refCount <= 0)
		{
			MainCamera.Instance.FlipVertical = false;
			SoundManager.Instance.PlaySound(soundOnDisable, SoundGroup.UI);
		}
	}
}
