using System;
using UnityEngine;

[Serializable]
public class SurfaceEffect
{
	[Serializable]
	public class FootstepSoundConfig
	{
		public FootstepType footstepType;

		public Sound[] sounds;
	}

	public PhysicsMaterial2D material;

	public ParticleSystem moveParticles;

	public ParticleSystem stickyParticles;

	public ParticleSystem hoverParticles;

	public Sound moveSound;

	public Sound jumpSound;

	public Sound[] landSounds;

	public SurfaceEffect.FootstepSoundConfig[] footstepSounds;

	public GameObject impactEffect;
}
