using System;
using UnityEngine;

/// <summary>
/// Runtime state for one SurfaceEffect. Initialise must run before any other member is used.
/// </summary>
[Serializable]
public class SurfaceEffectInstance
{
	/// <summary>
	/// Seconds over which sticky particles fade out after the actor stops moving.
	/// </summary>
	private const float MaxStickyDuration = 2f;

	/// <summary>
	/// Heights at or below this count as hovering, and hover particles emit.
	/// </summary>
	private const float MaxHoverDistance = 7f;

	private AudioSource m_audio;

	private SurfaceEffect m_surfaceEffect;

	private ParticleSystem m_moveParticlesInstance;

	private ParticleSystem m_stickyParticlesInstance;

	private ParticleSystem m_hoverParticlesInstance;

	private bool m_isMovingOnSurface;

	private float m_heightAboveGround;

	private float m_stickyDisableTimer;

	public SurfaceEffect SurfaceConfig
	{
		get
		{
			return this.m_surfaceEffect;
		}
	}

	public bool IsMovingOnSurface
	{
		get
		{
			return this.m_isMovingOnSurface;
		}
		set
		{
			if (value != this.m_isMovingOnSurface)
			{
				this.m_isMovingOnSurface = value;
				if (this.m_moveParticlesInstance)
				{
					this.m_moveParticlesInstance.enableEmission = value;
				}
				if (this.m_stickyParticlesInstance)
				{
					if (!value)
					{
						// Sticky particles are not cut off here. UpdateEffects ramps their rate
						// down to zero over MaxStickyDuration.
						this.m_stickyDisableTimer = MaxStickyDuration;
					}
					else
					{
						this.m_stickyDisableTimer = 0f;
						// The fade lowers emissionRate, so it is restored from the prefab whenever
						// movement restarts.
						this.m_stickyParticlesInstance.emissionRate = this.m_surfaceEffect.stickyParticles.emissionRate;
						this.m_stickyParticlesInstance.enableEmission = true;
					}
				}
				if (this.m_audio && this.m_surfaceEffect.moveSound && this.m_surfaceEffect.moveSound.clip)
				{
					if (value)
					{
						this.m_audio.clip = this.m_surfaceEffect.moveSound.clip;
						this.m_audio.loop = true;
						// The loop starts at a random sample so repeated starts do not all sound
						// the same.
						this.m_audio.timeSamples = UnityEngine.Random.Range(0, this.m_surfaceEffect.moveSound.clip.samples);
						this.m_audio.Play();
					}
					else
					{
						this.m_audio.Stop();
					}
				}
			}
		}
	}

	public float HeightAboveGround
	{
		get
		{
			return this.m_heightAboveGround;
		}
		set
		{
			this.m_heightAboveGround = value;
			if (this.m_hoverParticlesInstance)
			{
				this.m_hoverParticlesInstance.enableEmission = this.IsHovering;
			}
		}
	}

	public bool IsHovering
	{
		get
		{
			return this.m_heightAboveGround <= MaxHoverDistance;
		}
	}

	/// <summary>
	/// Sets the height field directly, bypassing the setter, so hover emission is left as it was.
	/// Clear turns it off.
	/// </summary>
	public void Deactivate()
	{
		this.IsMovingOnSurface = false;
		this.m_heightAboveGround = 0f;
		this.m_audio.Stop();
	}

	public void Clear()
	{
		this.Deactivate();
		if (this.m_moveParticlesInstance)
		{
			this.m_moveParticlesInstance.enableEmission = false;
			this.m_moveParticlesInstance.Clear();
		}
		if (this.m_stickyParticlesInstance)
		{
			this.m_stickyParticlesInstance.enableEmission = false;
			this.m_stickyParticlesInstance.Clear();
		}
		if (this.m_hoverParticlesInstance)
		{
			this.m_hoverParticlesInstance.enableEmission = false;
			this.m_hoverParticlesInstance.Clear();
		}
	}

	public void OnStopSFX()
	{
		this.m_audio.Stop();
	}

	/// <summary>
	/// Instances are parented under the given transforms and start with emission off. Prefabs left
	/// unset leave their instance null.
	/// </summary>
	public void Initialise(SurfaceEffect surfaceEffect, AudioSource audio, Transform moveEffectsTransform, Transform hoverEffectsTransform)
	{
		this.m_surfaceEffect = surfaceEffect;
		this.m_audio = audio;
		if (this.m_surfaceEffect.moveParticles)
		{
			this.m_moveParticlesInstance = TransformUtils.Instantiate<ParticleSystem>(this.m_surfaceEffect.moveParticles, moveEffectsTransform);
			this.m_moveParticlesInstance.enableEmission = false;
		}
		if (this.m_surfaceEffect.stickyParticles)
		{
			this.m_stickyParticlesInstance = TransformUtils.Instantiate<ParticleSystem>(this.m_surfaceEffect.stickyParticles, moveEffectsTransform);
			this.m_stickyParticlesInstance.enableEmission = false;
		}
		if (this.m_surfaceEffect.hoverParticles)
		{
			this.m_hoverParticlesInstance = TransformUtils.Instantiate<ParticleSystem>(this.m_surfaceEffect.hoverParticles, hoverEffectsTransform);
			this.m_hoverParticlesInstance.enableEmission = false;
		}
	}

	/// <summary>
	/// UpdateEffects must be called every frame for the sticky fade to finish.
	/// </summary>
	public void UpdateEffects(float deltaTime)
	{
		if (this.m_stickyDisableTimer > 0f)
		{
			this.m_stickyDisableTimer -= deltaTime;
			if (this.m_stickyDisableTimer <= 0f)
			{
				this.m_stickyParticlesInstance.enableEmission = false;
			}
			else
			{
				// The rate scales linearly with the time left. For example, a prefab rate of 20
				// with 0.5 s left gives 20 × 0.5 / 2 = 5.
				this.m_stickyParticlesInstance.emissionRate = this.m_surfaceEffect.stickyParticles.emissionRate * (this.m_stickyDisableTimer / MaxStickyDuration);
			}
		}
	}
}
