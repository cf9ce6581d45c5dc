/*
 * Asset holding a reusable AudioSource configuration that is copied onto sources when they are
 * created or refreshed.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioSourceSettings : ScriptableObject
{
    public AudioMixerGroup audioMixerGroup;
    public AudioRolloffMode rolloffMode = AudioRolloffMode.Linear;
    public float minDistance = 20;
    public float maxDistance = 100;
    public bool use3DAttenuation = true;
    public float reverbZoneMix = 1;
    public bool bypassEffects;
    public bool bypassListenerEffects;
    public bool bypassReverbZones;
    public SoundGroup soundGroup;
    public float audioSourceVolume = 1;

    /// <summary>
    /// Adds a new AudioSource to the given object on every call, so calling it twice leaves two
    /// sources.
    /// </summary>
    public AudioSource CreateSource(GameObject gameObject)
    {
        AudioSource audio = gameObject.AddComponent<AudioSource>();

        ApplySettings(audio);

        return audio;
    }

    public void ApplySettings(AudioSource audio)
    {
        // Both flags are forced off, so callers that need looping or autoplay must set them after
        // this call.
        audio.playOnAwake = false;
        audio.loop = false;

        audio.outputAudioMixerGroup = audioMixerGroup;

        audio.rolloffMode = rolloffMode;
        audio.minDistance = minDistance;
        audio.maxDistance = maxDistance;
        audio.dopplerLevel = 0;  // Disable doppler for all audio

        // A blend of 1 gives full 3D distance attenuation between minDistance and maxDistance, and
        // 0 gives flat 2D playback.
        audio.spatialBlend = use3DAttenuation ? 1 : 0;

        audio.bypassEffects = bypassEffects;
        audio.bypassListenerEffects = bypassListenerEffects;
        audio.bypassReverbZones = bypassReverbZones;
        audio.reverbZoneMix = reverbZoneMix;

        // Callers that scale volume, such as a fade, should read audioSourceVolume as their
        // ceiling, because this line overwrites any earlier volume.
        audio.volume = audioSourceVolume;
    }
}
