using Prime31;
using UnityEngine;

public class LowGravity : Singleton<LowGravity>
{
	public string multiEffectTriggerCategory = "gravitron";

	[Header("Audio")]
	public Sound soundOnEnable;
	public Sound soundBeforeDisable;

	public float duration = 12.0f;
	public float gravity = -20.0f;
	public float soundBeforeDisableTime = 11.0f;

	[Header("Effects")]
	public Transform effectsNode;

	[Header("Camera shake")]
	public FXCameraShake cameraShake;
	public GoEaseType cameraShakeEaseFunc = GoEaseType.QuartIn;

	[Header("Particles")]
	public ParticleSystem particleSystem;
	public float particleGravityBeforeDisable = -30.0f;
	public float particleGravityBeforeDisableTime = 10.0f;

	[Header("Disorientation")]
	public DisorientAcceleration disorientAccel;
	public GoEaseType disorientAccelEaseFunc = GoEaseType.QuartIn;

	public static System.Action Activated;
	public static System.Action Deactivated;

	// Accessors

	public bool IsActive
	{
		get { return m_isActive; }
	}

	public float TimeRemaining
	{
		get
		{
			return duration - (Time.time - m_activateTime);
		}
	}

	// Privates

	protected string AudioDuckGroupName
	{
		get { return gameObject.name; }
	}

	private float m_originalCameraShakeMagnitude = 0.0f;
	private bool m_isActive = false;
    private float m_activateTime = 0.0f;
	private bool m_hasPlayedDisableSound = false;
	private ParticleSystem.Particle[] m_particles;
	private float m_debugLastRotationSpeedPercent = 0.0f;
	private float m_debugLastCameraShakePercent = 0.0f;
	private float m_debugLastDisorientAccelPercent = 0.0f;

	protected override void Awake()
	{
		base.Awake();

		m_originalCameraShakeMagnitude = cameraShake ? cameraShake.magnitude : 0f;
	}

	private void OnEnable()
	{
		MultiEffectTrigger.PlayerTriggeredMultiEffect += OnPlayerTriggerMultiEffect;

		Location.PreOriginChanged += PreOriginChanged;
		Location.PostOriginChanged += PostOriginChanged;
		Location.Unloaded += OnLocationUnloaded;

		effectsNode.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		MultiEffectTrigger.PlayerTriggeredMultiEffect -= OnPlayerTriggerMultiEffect;

		Location.PreOriginChanged -= PreOriginChanged;
		Location.PostOriginChanged -= PostOriginChanged;
		Location.Unloaded -= OnLocationUnloaded;

		Deactivate();
	}

	private void Update()
	{
		if (m_isActive)
		{
			float time = Time.time;
			float age = time - m_activateTime;

	        // Keep effects below the camera 
			Camera camera = MainCamera.Instance.GetComponent<Camera>();
			Vector3 position = effectsNode.position;
			position.x = camera.transform.position.x;
			position.y = camera.transform.position.y;
			effectsNode.position = position;
	
			// Update effects
			UpdateCameraShake(age);
			UpdateDisorientation(age);
			UpdateParticles(age);
	
			if (!m_hasPlayedDisableSound && age >= soundBeforeDisableTime)
			{
				// Play audio
				SoundManager.Instance.PlaySound(soundBeforeDisable, SoundGroup.UI);
				m_hasPlayedDisableSound = true;
			}
			if (age > duration)
			{
				Deactivate();
			}
		}
	}

	private void UpdateCameraShake(float age)
	{
		if (cameraShake)
		{
			GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(cameraShakeEaseFunc);

			float timePercent = Mathf.Clamp01(age / duration);
			float easeFactor = easeFunc(timePercent, 0.0f, 1.0f, 1.0f);

			// Update camera shake strength (blending towards zero as the time goes on)
			cameraShake.magnitude = (1.0f - easeFactor) * m_originalCameraShakeMagnitude;

			m_debugLastCameraShakePercent = 1.0f - easeFactor;
		}
	}

	private void UpdateDisorientation(float age)
	{
		if (disorientAccel)
		{
			GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(disorientAccelEaseFunc);

			float timePercent = Mathf.Clamp01(age / duration);
			float easeFactor = easeFunc(timePercent, 0.0f, 1.0f, 1.0f);

			// Update disorientation strength (blending towards zero as the time goes on)
			disorientAccel.Strength = 1.0f - easeFactor;

			m_debugLastDisorientAccelPercent = 1.0f - easeFactor;
		}
	}

	private void UpdateParticles(float age)
	{
		if (age > particleGravityBeforeDisableTime)
		{
			// Ignore Unity's particle velocity limits - they kill our particles when moving at high-speed
			ParticleSystem.LimitVelocityOverLifetimeModule limitModule = particleSystem.limitVelocityOverLifetime;
			limitModule.enabled = false;

			// Apply super-gravity up to the point of disappearing
			int particleCount = particleSystem.GetParticles(m_particles);
			Vector3 particlesGravity = new Vector3(0.0f, particleGravityBeforeDisable * Time.deltaTime, 0.0f);

			for (int particleIndex = 0; particleIndex < particleCount; ++particleIndex)
			{
				m_particles[particleIndex].velocity += particlesGravity;
			}

			particleSystem.SetParticles(m_particles, particleCount);
		}
	}

	private void Activate()
	{
		m_activateTime = Time.time;
	
		if (!m_isActive)
		{
			m_isActive = true;

			if (Location.Instance)
			{
				Location.Instance.environmentSettings.gravity.addCallback += ModifyGravity;
			}
			else
			{
				#if UNITY_EDITOR
				Debug.Log("null Location");
				#endif //UNITY_EDITOR
			}

			// Play audio
			SoundManager.Instance.PlaySound(soundOnEnable, SoundGroup.UI);
			SoundManager.Instance.DuckChannel(DuckGroup.Music, AudioDuckGroupName, 0.8f);
			SoundManager.Instance.SetMusicLowpass(AudioDuckGroupName, true);
			m_hasPlayedDisableSound = false;
	
			// Play effects
			particleSystem.enableEmission = true;

			// Re-enable LimitVelocityOverLifetimeModule (disabled when super-gravity is applied)
			ParticleSystem.LimitVelocityOverLifetimeModule limitModule = particleSystem.limitVelocityOverLifetime;
			limitModule.enabled = true;

			particleSystem.simulationSpace = ParticleSystemSimulationSpace.World;

			if (m_particles == null || m_particles.Length < particleSystem.maxParticles)
            {
				m_particles = new ParticleSystem.Particle[particleSystem.maxParticles];
            }

	        effectsNode.gameObject.SetActive(true);

			if (Activated != null) Activated();
		}
	}

	private void Deactivate()
	{
		if (m_isActive)
		{
			m_isActive = false;
	
			effectsNode.gameObject.SetActive(false);
			particleSystem.Clear();

			// Restore audio
			SoundManager.Instance.DuckChannel(DuckGroup.Music, AudioDuckGroupName, 1.0f);
			SoundManager.Instance.SetMusicLowpass(AudioDuckGroupName, false);

			if (Location.Instance)
			{
				Location.Instance.environmentSettings.gravity.addCallback -= ModifyGravity;
			}

			if (Deactivated != null) Deactivated();
		}
	}

	private void OnPlayerTriggerMultiEffect(Player player, MultiEffectTrigger multiEffectTrigger)
	{
		if (multiEffectTrigger.category == multiEffectTriggerCategory)
		{
			Activate();
		}
	}

	private void PreOriginChanged()
	{
		particleSystem.simulationSpace = ParticleSystemSimulationSpace.Local;
	}

	private void PostOriginChanged()
	{
		particleSystem.simulationSpace = ParticleSystemSimulationSpace.World;
	}

	private void OnLocationUnloaded()
	{
		Deactivate();
	}

	private void ModifyGravity(ref float val)
	{
		val = Mathf.Max(val, gravity);
	}

	private void OnDrawGizmos()
	{
		if (Player.Instance)
		{
			// Draw percentage strength of time remaining (on both global gravity and effects simultaneously)
			Vector3 effectsPosition = Player.Instance.transform.position;
	
			Vector3 position = effectsPosition + (new Vector3(-1.5f, 3.0f) * 2.0f);
			Vector3 axis = new Vector3(3.0f, 0.0f);
	
			Gizmos.color = Color.black;
			Gizmos.DrawLine(position, position + (axis * 2.0f));
			Gizmos.color = Color.yellow;
			float timePercent = Mathf.Clamp01((Time.time - m_activateTime) / duration);
			Gizmos.DrawLine(position, position + (axis * timePercent * 2.0f));
			position += new Vector3(0.0f, -0.3f);
	
			Gizmos.color = Color.black;
			Gizmos.DrawLine(position, position + (axis * 2.0f));
			Gizmos.color = Color.green;
			Gizmos.DrawLine(position, position + (axis * m_debugLastRotationSpeedPercent * 2.0f));
			position += new Vector3(0.0f, -0.3f);
	
			Gizmos.color = Color.black;
			Gizmos.DrawLine(position, position + (axis * 2.0f));
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(position, position + (axis * m_debugLastCameraShakePercent * 2.0f));
			position += new Vector3(0.0f, -0.3f);
	
			Gizmos.color = Color.black;
			Gizmos.DrawLine(position, position + (axis * 2.0f));
			Gizmos.color = Color.red;
			Gizmos.DrawLine(position, position + (axis * m_debugLastDisorientAccelPercent * 2.0f));
		}
	}
}
