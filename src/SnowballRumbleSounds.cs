using UnityEngine;

/// <summary>
/// Rumble of a rolling snowball: louder and deeper as it grows, fading out while it is off the
/// ground.
/// </summary>
public class SnowballRumbleSounds : MonoBehaviour
{
	public AudioSourceSettings audioSourceSettings;
	public Sound rumbleSound;
	[Tooltip("Volume from smallest to largest, as a share of the settings' volume")]
	public FloatRange volumeRange = new FloatRange(0.3f, 1.0f);
	/// <summary>
	/// Runs from 1.2 down to 0.8, so a growing snowball sounds lower.
	/// </summary>
	[Tooltip("Pitch from smallest to largest")]
	public FloatRange pitchRange = new FloatRange(1.2f, 0.8f);
	[Tooltip("Volume share gained or lost per second")]
	public float fadeSpeed = 4.0f;

	public float GrowPercentage
	{
		set { m_growPercentage = value; }
	}

	public bool IsOnGround
	{
		set { m_isOnGround = value; }
	}

	private AudioSource m_audio;
	private float m_maxVolume;
	private float m_volume;
	private float m_growPercentage;
	private bool m_isOnGround;

	private void OnStopSFX()
	{
		m_volume = 0.0f;
		m_audio.Stop();
	}

	private void Awake()
	{
		m_audio = audioSourceSettings.CreateSource(gameObject);
		m_audio.loop = true;
		m_audio.clip = rumbleSound.clip;
		m_audio.volume = 0.0f;
		m_maxVolume = audioSourceSettings.audioSourceVolume;
	}

	private void OnEnable()
	{
		SoundManager.StopSFX += OnStopSFX;
	}

	private void OnDisable()
	{
		SoundManager.StopSFX -= OnStopSFX;

		// Resetting the volume makes a re-enabled snowball fade in from silence.
		m_volume = 0.0f;
		m_audio.Stop();
	}

	private void Update()
	{
		float targetVolume = m_isOnGround ? volumeRange.GetValue(m_growPercentage) : 0.0f;
		// At fadeSpeed 4, leaving the ground takes a full share of 1.0 to silence in 0.25 s.
		m_volume = Mathf.MoveTowards(m_volume, targetVolume, fadeSpeed * Time.deltaTime);

		// The source is stopped at zero volume and restarted once the volume rises again.
		if (m_volume > 0.0f && !m_audio.isPlaying)
		{
			m_audio.Play();
		}
		else if (m_volume <= 0.0f && m_audio.isPlaying)
		{
			m_audio.Stop();
		}

		m_audio.volume = m_volume * m_maxVolume;
		m_audio.pitch = pitchRange.GetValue(m_growPercentage);
	}
}
