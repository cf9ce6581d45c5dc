using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays interface and world sounds, music and stings, and keeps the mixer's channel volumes and
/// the music low-pass filter. Ducking and low-pass are asked for under a key (usually the name of
/// the screen or effect asking), so several askers can hold them at once: a channel plays at the
/// lowest volume any key asks for, and the low-pass stays on while any key holds it. The music and
/// SFX switches are kept in PlayerPrefs.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	[Header("Sources")]
	[Tooltip("One per SoundGroup; the group of each is its soundGroup")]
	public AudioSourceSettings[] sfxSourceSettings;
	[Tooltip("For the music and the stings, which share the music channel")]
	public AudioSourceSettings musicSourceSettings;

	[Header("Mixer")]
	public AudioMixer audioMixer;
	[Tooltip("Volume in dB of the music channel (music and stings)")]
	public string musicVolumeParameter = "MusicVolume";
	[Tooltip("Volume in dB of all sound effects")]
	public string sfxVolumeParameter = "SFXVolume";
	[Tooltip("Volume in dB of the world sound effects")]
	public string worldVolumeParameter = "WorldVolume";
	[Tooltip("Cutoff frequency in Hz of the music channel's low-pass filter")]
	public string musicLowpassParameter = "MusicLowpassCutoff";

	[Header("Low-pass")]
	public float lowpassOnCutoff = 1000f;
	public float lowpassOffCutoff = 22000f;
	[Tooltip("Real seconds the cutoff takes to move between off and on")]
	public float lowpassFadeDuration = 0.5f;

	[Header("Buttons")]
	public ButtonSoundMapping[] buttonSounds;

	[Header("Cave reverb")]
	[Tooltip("Blends the mixer's cave reverb in while the player is inside a cave")]
	public CaveReverb caveReverb;

	/// <summary>
	/// Raised by StopAllSFX; objects playing effects on their own sources stop them.
	/// </summary>
	public static Action StopSFX;

	//------------------------------------------------------------------------------------------

	private const string MusicEnabledKey = "MusicEnabled";
	private const string SFXEnabledKey = "SFXEnabled";
	private const float SilentDecibels = -80f;

	private Dictionary<SoundGroup, AudioSource> m_sfxSources = new Dictionary<SoundGroup, AudioSource>();
	private AudioSource m_musicSource;
	private AudioSource m_stingSource;
	private Sound m_music;
	private bool m_isMusicPausedForSting;
	private bool m_stopMusicAfterSting;
	private Dictionary<DuckGroup, Dictionary<string, float>> m_ducks = new Dictionary<DuckGroup, Dictionary<string, float>>();
	private HashSet<string> m_lowpassKeys = new HashSet<string>();
	private float m_lowpassCutoff;

	//------------------------------------------------------------------------------------------

	public bool MusicEnabled
	{
		get { return PlayerPrefs.GetInt(MusicEnabledKey, 1) != 0; }
		set
		{
			PlayerPrefs.SetInt(MusicEnabledKey, value ? 1 : 0);
			PlayerPrefs.Save();
			ApplyVolumes();
		}
	}

	public bool SFXEnabled
	{
		get { return PlayerPrefs.GetInt(SFXEnabledKey, 1) != 0; }
		set
		{
			PlayerPrefs.SetInt(SFXEnabledKey, value ? 1 : 0);
			PlayerPrefs.Save();
			ApplyVolumes();
		}
	}

	//------------------------------------------------------------------------------------------
	// Sound effects

	/// <summary>
	/// Plays the sound once on the group's source; a missing sound plays nothing.
	/// </summary>
	public void PlaySound(Sound sound, SoundGroup group)
	{
		if (!sound)
		{
			return;
		}
		m_sfxSources[group].PlayOneShot(sound.clip);
	}

	/// <summary>
	/// Plays one of the sounds, picked at random; an empty list plays nothing.
	/// </summary>
	public void PlayRandomSound(Sound[] sounds, SoundGroup group)
	{
		if (sounds.Length == 0)
		{
			return;
		}
		PlaySound(sounds[UnityEngine.Random.Range(0, sounds.Length)], group);
	}

	/// <summary>
	/// Stops the effects on the manager's sources and tells every other effect to stop (StopSFX).
	/// Music and stings go on.
	/// </summary>
	public void StopAllSFX()
	{
		foreach (AudioSource source in m_sfxSources.Values)
		{
			source.Stop();
		}
		if (StopSFX != null)
		{
			StopSFX();
		}
	}

	public Sound GetButtonPressSound(ButtonSoundType type)
	{
		ButtonSoundMapping mapping = Array.Find(buttonSounds, m => m.type == type);
		return mapping != null ? mapping.onPress : null;
	}

	public Sound GetButtonReleaseSound(ButtonSoundType type)
	{
		ButtonSoundMapping mapping = Array.Find(buttonSounds, m => m.type == type);
		return mapping != null ? mapping.onRelease : null;
	}

	//------------------------------------------------------------------------------------------
	// Music

	/// <summary>
	/// Loops the music. Music already playing goes on unless restart is set. During a sting the
	/// new music waits for the sting to end.
	/// </summary>
	public void PlayMusic(Sound music, bool restart)
	{
		if (music == m_music && !restart && (m_musicSource.isPlaying || m_isMusicPausedForSting))
		{
			return;
		}

		m_music = music;
		m_musicSource.clip = music.clip;
		m_musicSource.loop = true;
		m_musicSource.Play();

		if (IsPlayingSting())
		{
			m_musicSource.Pause();
			m_isMusicPausedForSting = true;
			m_stopMusicAfterSting = false;
		}
	}

	public void StopMusic()
	{
		m_musicSource.Stop();
		m_music = null;
		m_isMusicPausedForSting = false;
	}

	/// <summary>
	/// Plays a short phrase over the music channel. The music pauses while it plays and then goes
	/// on from where it was, or stays stopped if stopMusic is set.
	/// </summary>
	public void PlaySting(Sound sting, bool stopMusic)
	{
		m_stingSource.clip = sting.clip;
		m_stingSource.loop = false;
		m_stingSource.Play();

		if (m_musicSource.isPlaying || m_isMusicPausedForSting)
		{
			m_musicSource.Pause();
			m_isMusicPausedForSting = true;
			m_stopMusicAfterSting = stopMusic;
		}
	}

	public bool IsPlayingSting()
	{
		return m_stingSource.isPlaying;
	}

	//------------------------------------------------------------------------------------------
	// Ducking and low-pass

	/// <summary>
	/// Asks for the channel to play at volume (0..1) under key; 1 takes the key's request back.
	/// </summary>
	public void DuckChannel(DuckGroup group, string key, float volume)
	{
		if (volume >= 1f)
		{
			m_ducks[group].Remove(key);
		}
		else
		{
			m_ducks[group][key] = volume;
		}
		ApplyVolumes();
	}

	/// <summary>
	/// Turns the music low-pass on or off for key; it is on while any key holds it. snap moves the
	/// cutoff at once instead of over lowpassFadeDuration.
	/// </summary>
	public void SetMusicLowpass(string key, bool on, bool snap = false)
	{
		if (on)
		{
			m_lowpassKeys.Add(key);
		}
		else
		{
			m_lowpassKeys.Remove(key);
		}

		if (snap)
		{
			m_lowpassCutoff = LowpassTargetCutoff;
			audioMixer.SetFloat(musicLowpassParameter, m_lowpassCutoff);
		}
	}

	private float LowpassTargetCutoff
	{
		get { return m_lowpassKeys.Count > 0 ? lowpassOnCutoff : lowpassOffCutoff; }
	}

	private float GetDuckVolume(DuckGroup group)
	{
		float volume = 1f;
		foreach (float duck in m_ducks[group].Values)
		{
			volume = Mathf.Min(volume, duck);
		}
		return volume;
	}

	private void ApplyVolumes()
	{
		audioMixer.SetFloat(musicVolumeParameter, MusicEnabled ? LinearToDecibels(GetDuckVolume(DuckGroup.Music)) : SilentDecibels);
		audioMixer.SetFloat(sfxVolumeParameter, SFXEnabled ? 0f : SilentDecibels);
		audioMixer.SetFloat(worldVolumeParameter, LinearToDecibels(GetDuckVolume(DuckGroup.World)));
	}

	private static float LinearToDecibels(float volume)
	{
		return volume > 0.0001f ? 20f * Mathf.Log10(volume) : SilentDecibels;
	}

	//------------------------------------------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();

		foreach (AudioSourceSettings settings in sfxSourceSettings)
		{
			m_sfxSources[settings.soundGroup] = settings.CreateSource(gameObject);
		}
		m_musicSource = musicSourceSettings.CreateSource(gameObject);
		m_stingSource = musicSourceSettings.CreateSource(gameObject);

		foreach (DuckGroup group in Enum.GetValues(typeof(DuckGroup)))
		{
			m_ducks[group] = new Dictionary<string, float>();
		}

		m_lowpassCutoff = lowpassOffCutoff;
		audioMixer.SetFloat(musicLowpassParameter, m_lowpassCutoff);
		ApplyVolumes();
		caveReverb.Init(audioMixer);
	}

	private void Update()
	{
		// The music goes on (or stays stopped) once the sting is over.
		if (m_isMusicPausedForSting && !m_stingSource.isPlaying)
		{
			m_isMusicPausedForSting = false;
			if (m_stopMusicAfterSting)
			{
				StopMusic();
			}
			else
			{
				m_musicSource.UnPause();
			}
		}

		// Real time, so the filter also moves while the game is paused.
		float target = LowpassTargetCutoff;
		if (m_lowpassCutoff != target)
		{
			float step = Mathf.Abs(lowpassOffCutoff - lowpassOnCutoff) * Time.unscaledDeltaTime / Mathf.Max(lowpassFadeDuration, 0.0001f);
			m_lowpassCutoff = Mathf.MoveTowards(m_lowpassCutoff, target, step);
			audioMixer.SetFloat(musicLowpassParameter, m_lowpassCutoff);
		}

		caveReverb.UpdateCaveReverb(Time.deltaTime);
	}
}
