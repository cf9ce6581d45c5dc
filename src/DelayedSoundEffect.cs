/*
 * Plays one random clip from a list a short delay after the object is enabled, and stops early
 * when SoundManager raises StopSFX. The event subscription and the delayed call are both undone in
 * OnDisable, so each enable cycle plays again.
 */
using System;
using UnityEngine;

public class DelayedSoundEffect : MonoBehaviour
{
    public float volume = 1.0f;
    public float delay = 0.1f;
    public AudioSourceSettings audioSourceSettings;
    public Sound[] sounds;

    AudioSource m_audio;
    bool m_hasPlayed;

    void Awake()
    {
        if (audioSourceSettings == null)
        {
            // Without a settings asset an existing AudioSource on the object is used, so one must
            // already be attached.
            m_audio = GetComponent<AudioSource>();
        }
        else
        {
            m_audio = audioSourceSettings.CreateSource(gameObject);
        }

        // Multiplies rather than assigns, so this volume scales whatever the source or settings
        // already set.
        m_audio.volume = m_audio.volume * volume;
    }

    void OnEnable()
    {
        m_hasPlayed = false;

        SoundManager.StopSFX += OnStopSFX;

        // Invoke looks the method up by name, so renaming PlayRandomSound would silently stop
        // playback.
        Invoke("PlayRandomSound", delay);
    }

    void OnDisable()
    {
        SoundManager.StopSFX -= OnStopSFX;

        CancelInvoke();
    }

    void OnStopSFX()
    {
        m_audio.Stop();
    }

    public void PlayRandomSound()
    {
        if (sounds.Length > 0)
        {
            m_audio.loop = false;
            // Integer Random.Range excludes the upper bound, giving an index from 0 to Length - 1.
            // An empty list plays nothing.
            m_audio.PlayOneShot(sounds[UnityEngine.Random.Range(0, sounds.Length)].clip);
        }

        m_hasPlayed = true;
    }
}
