using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>The actor drives the surface effect of the material it stands on.</summary>
public class SurfaceEffectTests
{
	static SurfaceEffect Surface(PhysicsMaterial2D material)
	{
		// The land sounds are empty, so landing needs no clip. Each surface gets its own particle
		// prefab named after the material.
		return new SurfaceEffect { material = material, moveParticles = Engine.CreatePrefab(material.name).AddComponent<ParticleSystem>(), landSounds = new Sound[0] };
	}

	[Fact]
	public void MoveParticlesOfTheGroundsMaterialEmitUntilTheActorLeavesIt()
	{
		NewProcess.Reset();
		// Landing plays the surface's land sounds on the sound manager's world source.
		GameObject soundObject = new GameObject("SoundManager");
		// Inactive until all fields are set, so its Awake and OnEnable see them.
		soundObject.SetActive(false);
		SoundManager sound = soundObject.AddComponent<SoundManager>();
		AudioSourceSettings world = ScriptableObject.CreateInstance<AudioSourceSettings>();
		world.soundGroup = SoundGroup.World;
		sound.sfxSourceSettings = new[] { world };
		sound.musicSourceSettings = world;
		sound.audioMixer = new AudioMixer();
		sound.caveReverb = soundObject.AddComponent<CaveReverb>();
		soundObject.SetActive(true);

		PhysicsMaterial2D snow = new PhysicsMaterial2D("snow");
		PhysicsMaterial2D ice = new PhysicsMaterial2D("ice");
		BoxCollider2D ground = new GameObject("ground").AddComponent<BoxCollider2D>();
		ground.size = new Vector2(1000, 1);
		ground.sharedMaterial = snow;

		GameObject actorObject = new GameObject("actor");
		// Also inactive until the surface list and actor fields are in place, since activation
		// creates the particle instances.
		actorObject.SetActive(false);
		SurfaceEffectSet set = actorObject.AddComponent<SurfaceEffectSet>();
		set.list.Add(Surface(snow));
		set.list.Add(Surface(ice));
		Actor actor = actorObject.AddComponent<Actor>();
		actor.surfaceAudio = actorObject.AddComponent<AudioSource>();
		actor.moveEffectsTransform = actor.hoverEffectsTransform = actorObject.transform;
		actorObject.transform.position = new Vector3(0, 2, 0);
		actorObject.SetActive(true);
		// The set's particle instances are the actor's children in list order: snow first, then
		// ice.
		ParticleSystem snowParticles = actorObject.transform.GetChild(0).GetComponent<ParticleSystem>();
		ParticleSystem iceParticles = actorObject.transform.GetChild(1).GetComponent<ParticleSystem>();

		// The actor drops from y 2 onto the snow ground within 120 frames.
		Assert.True(NewProcess.RunUntil(() => actor.OnGround, 120));
		// Moving along the ground is what makes the move particles emit.
		actor.Velocity = new Vector2(5, 0);
		Engine.RunFrames(10);
		Assert.True(actor.OnGround);
		Assert.Same(snow, actor.LastGroundContactMaterial);
		Assert.True(snowParticles.enableEmission);
		Assert.False(iceParticles.enableEmission);

		// Once the actor is off the ground, neither surface emits.
		actor.ApplyJumpImpulse(new Vector2(0, 20));
		Engine.RunFrames(2);
		Assert.False(actor.OnGround);
		Assert.False(snowParticles.enableEmission);
		Assert.False(iceParticles.enableEmission);
		Assert.Empty(Engine.Exceptions);
	}
}
