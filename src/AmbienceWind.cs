/*
 * Fades a looping wind sound in and out with the player's height above ground. Each frame, Update
 * maps the height through heightRange to a target volume fraction. It moves the stored fraction
 * toward that target at a limited rate, starts or stops the AudioSource when the fraction crosses
 * zero, and then scales the fraction by the volume taken from the settings.
 */
using UnityEngine;

public class AmbienceWind : MonoBehaviour
{
    public float activationHeight = 40;
    public FloatRange heightRange = new FloatRange(30, 120);
    public float fadeInDuration = 3;
    public float fadeOutDuration = 2;
    public AudioSourceSettings audioSourceSettings;
    public Sound windSound;

    /// <summary>
    /// Created in Awake by the settings asset, then switched to looping, because ApplySettings
    /// always resets loop to false.
    /// </summary>
    AudioSource m_audio;
    float m_maxVolume;
    float m_volumePercent;

    void Awake()
    {
        m_audio = audioSourceSettings.CreateSource(gameObject);
        m_audio.loop = true;
        m_audio.clip = windSound.clip;
        m_audio.volume = 0;
        m_maxVolume = audioSourceSettings.audioSourceVolume;
    }

    void Update()
    {
        float playerHeight = 0;

        if (Player.Instance)
        {
            playerHeight = Player.Instance.Actor.HeightAboveGround;
        }

        // Once the sound is playing it keeps fading in even below activationHeight, so the
        // activation height only gates the first start.
        bool isActive = m_audio.isPlaying || playerHeight >= activationHeight;
        float targetPercent = heightRange.GetNormalisedValue(playerHeight);

        if (m_volumePercent < targetPercent && isActive)
        {
            // Rises by at most 1/fadeInDuration per second: at 60 fps with a 3 second fade that is
            // about 0.0056 per frame, and it is capped at the target so it never overshoots.
            m_volumePercent = Mathf.Min(m_volumePercent + Time.deltaTime / fadeInDuration, targetPercent);
        }
        else if (m_volumePercent > targetPercent)
        {
            // Fading out is not gated by isActive.
            m_volumePercent = Mathf.Max(m_volumePercent - Time.deltaTime / fadeOutDuration, targetPercent);
        }

        if (m_volumePercent > 0 && !m_audio.isPlaying)
        {
            m_audio.Play();
        }
        else if (m_volumePercent <= 0 && m_audio.isPlaying)
        {
            m_audio.volume = 0;
            m_audio.Stop();
        }

        if (m_audio.isPlaying)
        {
            m_audio.volume = m_volumePercent * m_maxVolume;
        }
    }
}
