// Stands in for UnityEngine's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio's AudioMixer): holders of the values set; nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
	public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

	public sealed class AudioClip : Object
	{
		float[] m_data = new float[0];

		public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		public bool preloadAudioData { get { return true; } }
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.m_data = new float[lengthSamples * channels];
			return clip;
		}
		public bool GetData(float[] data, int offsetSamples) { Array.Copy(m_data, offsetSamples * channels, data, 0, Math.Min(data.Length, Math.Max(0, m_data.Length - offsetSamples * channels))); return true; }
		public bool SetData(float[] data, int offsetSamples) { Array.Copy(data, 0, m_data, offsetSamples * channels, Math.Min(data.Length, Math.Max(0, m_data.Length - offsetSamples * channels))); return true; }
	}

	/// Playback is tracked in time: a clip that is not looping stops after its length.
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool bypassEffects;
		public bool bypassListenerEffects;
		public bool bypassReverbZones;
		public bool ignoreListenerPause;
		public bool ignoreListenerVolume;
		public int priority = 128;
		public float panStereo;
		public float spatialBlend;
		public float reverbZoneMix = 1f;
		public float dopplerLevel = 1f;
		public float spread;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		public AudioMixerGroup outputAudioMixerGroup;
		public AudioVelocityUpdateMode velocityUpdateMode;

		[NonSerialized] bool m_playing;
		[NonSerialized] bool m_paused;
		[NonSerialized] float m_startTime;
		[NonSerialized] float m_offset;

		public bool isPlaying
		{
			get
			{
				if (!m_playing || m_paused) return false;
				if (!loop && clip != null && clip.length > 0f && Elapsed >= clip.length) m_playing = false;
				return m_playing;
			}
		}

		float Elapsed { get { return (Time.unscaledTime - m_startTime) * Mathf.Abs(pitch) + m_offset; } }

		public float time
		{
			get
			{
				if (!m_playing) return m_offset;
				float t = Elapsed;
				if (clip != null && clip.length > 0f) t = loop ? t % clip.length : Mathf.Min(t, clip.length);
				return t;
			}
			set { m_offset = value; m_startTime = Time.unscaledTime; }
		}
		public int timeSamples { get { return clip != null ? (int)(time * clip.frequency) : 0; } set { if (clip != null) time = value / (float)clip.frequency; } }

		internal override void OnActivated() { if (playOnAwake && clip != null && m_enabled) Play(); }

		public void Play() { m_playing = true; m_paused = false; m_startTime = Time.unscaledTime; m_offset = 0f; }
		/// <summary>
		/// The delay is ignored and playback starts at once; Unity waits that many samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); m_offset = -delay; }
		public void PlayScheduled(double time) { Play(); }
		public void Stop() { m_playing = false; m_paused = false; m_offset = 0f; }
		public void Pause() { if (m_playing && !m_paused) { m_offset = Elapsed; m_paused = true; } }
		public void UnPause() { if (m_paused) { m_paused = false; m_startTime = Time.unscaledTime; } }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
		public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
		public void SetScheduledEndTime(double time) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode;
		public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
	}

	public sealed class AudioReverbZone : Behaviour { }
	public sealed class AudioLowPassFilter : Behaviour { public float cutoffFrequency = 5000f; public float lowpassResonanceQ = 1f; }
	public sealed class AudioHighPassFilter : Behaviour { public float cutoffFrequency = 5000f; }

	public static class AudioSettings
	{
		/// <summary>
		/// This follows unscaled frame time; Unity counts the samples its audio system has
		/// processed.
		/// </summary>
		public static double dspTime { get { return Time.unscaledTime; } }
		public static int outputSampleRate { get; set; } = 44100;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerGroup> m_groups = new Dictionary<string, AudioMixerGroup>();
		readonly Dictionary<string, AudioMixerSnapshot> m_snapshots = new Dictionary<string, AudioMixerSnapshot>();

		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public AudioMixerUpdateMode updateMode { get; set; }

		/// Parameters hold what was set; an exposed parameter never set reads as absent.
		public bool SetFloat(string name, float value) { m_parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return m_parameters.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { return m_parameters.Remove(name); }

		/// Any path names a group (made on first use).
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			string key = subPath ?? "";
			AudioMixerGroup g;
			if (!m_groups.TryGetValue(key, out g))
			{
				g = new AudioMixerGroup { name = key.Length == 0 ? "Master" : key.Substring(key.LastIndexOf('/') + 1) };
				g.audioMixer = this;
				m_groups[key] = g;
			}
			return new AudioMixerGroup[] { g };
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot s;
			if (!m_snapshots.TryGetValue(name, out s))
			{
				s = new AudioMixerSnapshot { name = name };
				s.audioMixer = this;
				m_snapshots[name] = s;
			}
			return s;
		}

		public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			int best = 0;
			// The snapshot with the highest weight is taken at once; Unity blends all weighted
			// snapshots over timeToReach.
			for (int i = 1; i < weights.Length; i++) if (weights[i] > weights[best]) best = i;
			if (snapshots.Length > 0) CurrentSnapshot = snapshots[best];
		}
	}

	public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; internal set; }
		public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.CurrentSnapshot = this; }
	}
}
