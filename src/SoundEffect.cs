using UnityEngine;

/// <summary>
/// Plays sounds on its own audio source: one made from audioSourceSettings, or the AudioSource on
/// this object when there are none. Stops when the SoundManager stops all SFX.
/// </summary>
public class SoundEffect : MonoBehaviour
{
	public Sound sound;
	public bool loop;
	public AudioSourceSettings audioSourceSettings;

	private AudioSource m_audio;

	public AudioSource AudioSource
	{
		get { return m_audio; }
	}

	public void PlaySound()
	{
		Play(sound);
	}

	/// <summary>
	/// Plays one of the sounds, picked at random.
	/// </summary>
	public void PlayRandomSound(Sound[] sounds)
	{
		Play(sounds[Random.Range(0, sounds.Length)]);
	}

	private void Play(Sound soundToPlay)
	{
		m_audio.clip = soundToPlay.clip;
		m_audio.loop = loop;
		m_audio.Play();
	}

	private void OnStopSFX()
	{
		m_audio.Stop();
	}

	private void Awake()
	{
		if (audioSourceSettings == null)
		{
			m_audio = GetComponent<AudioSource>();
		}
		else
		{
			m_audio = audioSourceSettings.CreateSource(gameObject);
		}
	}

	private void OnEnable()
	{
		SoundManager.StopSFX += OnStopSFX;
	}

	private void OnDisable()
	{
		SoundManager.StopSFX -= OnStopSFX;
	}
}
