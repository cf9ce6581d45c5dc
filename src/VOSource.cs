using System;
using UnityEngine;

/// <summary>
/// Voice of a model. Each VO event has its lines and the chance of one being said. In the world a
/// line comes from the model and is not said over another; on screen (2D) it goes through the
/// sound manager's UI group, so it also works from the model's prefab.
/// </summary>
public class VOSource : MonoBehaviour
{
	[Serializable]
	public class Lines
	{
		public VOEvent voEvent;
		public Sound[] sounds;
		[Range(0.0f, 1.0f)]
		public float chance = 1.0f;
	}

	public Lines[] lines;
	public AudioSourceSettings audioSourceSettings;
	[Tooltip("Seconds after a line before this source says another")]
	public float minTimeBetweenLines = 2.0f;

	public bool IsSpeaking
	{
		get { return m_audio && m_audio.isPlaying; }
	}

	/// <summary>
	/// Says a line for the event from the model, unless this source or the one it speaks to is
	/// already speaking.
	/// </summary>
	public void HandleVOEvent(VOEvent voEvent, VOSource target)
	{
		Lines eventLines = FindLines(voEvent);

		if (eventLines == null || !m_audio || IsSpeaking || (target && target.IsSpeaking))
		{
			return;
		}

		if (Time.time - m_lastLineTime < minTimeBetweenLines || UnityEngine.Random.value > eventLines.chance)
		{
			return;
		}

		Sound sound = eventLines.sounds[UnityEngine.Random.Range(0, eventLines.sounds.Length)];

		if (sound && sound.clip)
		{
			m_audio.PlayOneShot(sound.clip);
			m_lastLineTime = Time.time;
		}
	}

	public void HandleVOEvent2D(VOEvent voEvent, bool ignoreChance)
	{
		Lines eventLines = FindLines(voEvent);

		if (eventLines == null || (!ignoreChance && UnityEngine.Random.value > eventLines.chance))
		{
			return;
		}

		SoundManager.Instance.PlayRandomSound(eventLines.sounds, SoundGroup.UI);
	}

	private AudioSource m_audio;
	private float m_lastLineTime = float.MinValue;

	/// <summary>
	/// The lines of the event, or null if it has none.
	/// </summary>
	private Lines FindLines(VOEvent voEvent)
	{
		foreach (Lines eventLines in lines)
		{
			if (eventLines.voEvent == voEvent && eventLines.sounds.Length > 0)
			{
				return eventLines;
			}
		}

		return null;
	}

	private void Awake()
	{
		m_audio = audioSourceSettings ? audioSourceSettings.CreateSource(gameObject) : GetComponent<AudioSource>();
	}
}
