using System;
using UnityEngine;

/// <summary>
/// Plays water sounds and particles for one actor. Each FixedUpdate picks Disabled, Surface or
/// Underwater from how deep the actor is relative to radius.
/// </summary>
public class FXWaterEffects : MonoBehaviour
{
	public enum State
	{
		Disabled,
		Surface,
		Underwater
	}

	/// <summary>
	/// Depth is divided by this to get a 0..1 submerged fraction, so it must be non-zero.
	/// </summary>
	public float radius = 1f;

	public float underwaterTrailMaxStartWidth = 2f;

	/// <summary>
	/// Submerged fraction at or above which the state is Underwater. For example, with radius 1 and
	/// ratio 0.5, a depth of 0.5 or more counts as underwater.
	/// </summary>
	public float underwaterSubmergedRatio = 0.5f;

	/// <summary>
	/// Land sounds closer together than this many seconds are dropped.
	/// </summary>
	public float minTimeBetweenLands = 0.5f;

	public ParticleSystem underwaterParticles;

	public FXTrail underwaterTrail;

	public ParticleSystem skimParticles;

	public ParticleSystem enterSplashParticles;

	public ParticleSystem exitSplashParticles;

	public ParticleSystem dripParticles;

	public Transform surfacePivot;

	public AudioSourceSettings audioSourceSettings;

	public Sound jumpSound;

	public Sound landSound;

	public Sound skimSound;

	public Sound splashSound;

	public Sound underwaterSound;

	private AudioSource m_audio;

	private Actor m_actor;

	private FXWaterEffects.State m_state;

	private AudioClip m_currentLoopingSound;

	private float m_lastLandTime;

	public Actor Actor
	{
		set
		{
			this.m_actor = value;
		}
	}

	/// <summary>
	/// One-shot sounds turn looping off around PlayOneShot and back on afterwards, so the source
	/// keeps looping any underwater clip it holds.
	/// </summary>
	public void Jump()
	{
		if (this.jumpSound && this.jumpSound.clip)
		{
			base.GetComponent<AudioSource>().loop = false;
			base.GetComponent<AudioSource>().PlayOneShot(this.jumpSound.clip);
			base.GetComponent<AudioSource>().loop = true;
		}
	}

	public void Land(float speedTowardsContact)
	{
		// m_lastLandTime starts at 0, so the first land is only heard once Time.time exceeds
		// minTimeBetweenLands.
		if (this.landSound && this.landSound.clip && Time.time - this.m_lastLandTime > this.minTimeBetweenLands)
		{
			this.m_lastLandTime = Time.time;
			base.GetComponent<AudioSource>().loop = false;
			base.GetComponent<AudioSource>().PlayOneShot(this.landSound.clip);
			base.GetComponent<AudioSource>().loop = true;
		}
	}

	public void Skim(Vector3 waterPosition, Vector3 waterNormal)
	{
		if (this.skimSound && this.skimSound.clip)
		{
			base.GetComponent<AudioSource>().loop = false;
			base.GetComponent<AudioSource>().PlayOneShot(this.skimSound.clip);
			base.GetComponent<AudioSource>().loop = true;
		}
		if (this.skimParticles)
		{
			// The skim, entry splash and exit splash all share surfacePivot. Each one moves the
			// pivot to its own contact point before playing.
			this.surfacePivot.position = waterPosition;
			this.RotateToNormal(waterNormal);
			this.skimParticles.Play();
		}
	}

	public void Splash(Vector3 waterPosition, Vector3 waterNormal, float normalSpeed)
	{
		// Entry splashes need a speed along the normal of at least 10. Slower contacts are silent.
		float minSplashSpeed = 10f;
		if (normalSpeed >= minSplashSpeed)
		{
			if (this.splashSound && this.splashSound.clip)
			{
				base.GetComponent<AudioSource>().loop = false;
				base.GetComponent<AudioSource>().PlayOneShot(this.splashSound.clip);
				base.GetComponent<AudioSource>().loop = true;
			}
			if (this.enterSplashParticles)
			{
				this.surfacePivot.position = waterPosition;
				this.RotateToNormal(waterNormal);
				this.enterSplashParticles.Play();
			}
		}
	}

	/// <summary>
	/// A null Sound, or one without a clip, leaves the source and m_currentLoopingSound as they
	/// were.
	/// </summary>
	private void PlayLoopingSound(Sound loopingSound)
	{
		if (!loopingSound)
		{
			return;
		}
		this.m_currentLoopingSound = loopingSound.clip;
		if (this.m_currentLoopingSound)
		{
			base.GetComponent<AudioSource>().clip = this.m_currentLoopingSound;
			base.GetComponent<AudioSource>().loop = true;
			base.GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Handles leaving the old state first, then entering the new one. Surface has no enter or exit
	/// work of its own.
	/// </summary>
	private void SetState(FXWaterEffects.State newState)
	{
		if (newState != this.m_state)
		{
			FXWaterEffects.State state = this.m_state;
			if (state != FXWaterEffects.State.Surface)
			{
				if (state == FXWaterEffects.State.Underwater)
				{
					if (this.underwaterParticles)
					{
						this.underwaterParticles.Stop();
					}
					this.underwaterTrail.gameObject.SetActive(false);
					// On leaving the water, the exit splash is placed at the higher of the ocean
					// and river heights under the actor's x, using that surface's normal.
					Vector2 surfaceNormal = Vector3.up;
					float surfaceHeight = 0f;
					Vector3 position = base.transform.position;
					Ocean.Instance.GetHeightAndNormal(position.x, ref surfaceHeight, ref surfaceNormal);
					if (River.Instance)
					{
						Vector3 riverNormal = Vector3.up;
						float riverHeight = 0f;
						if (River.Instance.GetHeightAndNormal(position.x, out riverHeight, out riverNormal) && riverHeight > surfaceHeight)
						{
							surfaceHeight = riverHeight;
							surfaceNormal = riverNormal;
						}
					}
					position.y = surfaceHeight;
					// The exit splash fires only when the actor moves out along the surface normal
					// at 10 or more.
					float exitSpeed = Vector3.Dot(this.m_actor.Velocity, surfaceNormal);
					float minSplashSpeed = 10f;
					if (exitSpeed >= minSplashSpeed)
					{
						if (this.splashSound && this.splashSound.clip)
						{
							base.GetComponent<AudioSource>().loop = false;
							base.GetComponent<AudioSource>().PlayOneShot(this.splashSound.clip);
							base.GetComponent<AudioSource>().loop = true;
						}
						if (this.exitSplashParticles)
						{
							this.surfacePivot.position = position;
							this.RotateToNormal(surfaceNormal);
							this.exitSplashParticles.Play();
						}
						if (this.dripParticles)
						{
							this.dripParticles.Play();
						}
					}
				}
			}
			state = newState;
			if (state != FXWaterEffects.State.Disabled)
			{
				if (state != FXWaterEffects.State.Surface)
				{
					if (state == FXWaterEffects.State.Underwater)
					{
						if (this.underwaterParticles)
						{
							this.underwaterParticles.Play();
						}
						this.underwaterTrail.gameObject.SetActive(true);
						this.PlayLoopingSound(this.underwaterSound);
					}
				}
			}
			else
			{
				// Entering Disabled stops all audio, including the looping underwater sound.
				this.m_audio.Stop();
			}
			// The stored state updates only after the exit and enter work, so that work sees the
			// old state.
			this.m_state = newState;
		}
	}

	private void RotateToNormal(Vector3 normal)
	{
		this.surfacePivot.rotation = GeometryUtils.QuaternionFromUp(normal);
	}

	private void OnStopSFX()
	{
		this.m_audio.Stop();
	}

	private void Awake()
	{
		// The audio source is created here, before OnEnable uses it.
		this.m_audio = this.audioSourceSettings.CreateSource(base.gameObject);
	}

	private void OnEnable()
	{
		this.m_currentLoopingSound = null;
		this.m_lastLandTime = 0f;
		this.underwaterTrail.gameObject.SetActive(false);
		this.m_audio.Stop();
		// StopSFX is subscribed here and removed in OnDisable, so a disabled object gets no
		// callbacks.
		SoundManager.StopSFX = (Action)Delegate.Combine(SoundManager.StopSFX, new Action(this.OnStopSFX));
	}

	private void OnDisable()
	{
		// Going to Disabled runs the underwater exit work, which can splash when disabled
		// underwater.
		this.SetState(FXWaterEffects.State.Disabled);
		SoundManager.StopSFX = (Action)Delegate.Remove(SoundManager.StopSFX, new Action(this.OnStopSFX));
	}

	private void FixedUpdate()
	{
		if (!this.m_actor)
		{
			return;
		}
		// The fraction is clamped to 0..1. A depth of zero or below gives Disabled.
		float submergedRatio = Mathf.Clamp01(this.m_actor.LastWaterDepth / this.radius);
		if (submergedRatio >= this.underwaterSubmergedRatio)
		{
			this.SetState(FXWaterEffects.State.Underwater);
			return;
		}
		if (submergedRatio > 0f)
		{
			this.SetState(FXWaterEffects.State.Surface);
			return;
		}
		this.SetState(FXWaterEffects.State.Disabled);
	}
}
