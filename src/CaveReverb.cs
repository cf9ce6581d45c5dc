/*
 * Blends a cave reverb in and out on an audio mixer according to whether the player stands inside
 * a cave. Init must run first, because it stores the mixer and zeroes the reverb. UpdateCaveReverb
 * is then driven with a frame delta. It rechecks the player's position only every
 * caveReverbCheckPeriod seconds and ramps a shared 0 to 1 amount toward the inside or outside
 * state.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CaveReverb : MonoBehaviour
{
    public string caveReverbDryLevelParameter = "CaveReverbDryLevel";
    public string caveReverbMixLevelParameter = "CaveReverbMixLevel";

    public float caveReverbEnterDuration = 0.7f;
    public float caveReverbExitDuration = 0.4f;
    public float caveReverbDryDuck = 0.04f;
    public float caveReverbCheckPeriod = 0.25f;

    AudioMixer m_audioMixer;
    bool m_isInsideCave;
    float m_checkInsideCaveTimer;
    float m_caveReverbAmount;

    public void Init(AudioMixer audioMixer)
    {
        m_audioMixer = audioMixer;
        SetCaveReverbPercent(0);
    }

    public void UpdateCaveReverb(float deltaTime)
    {
        m_checkInsideCaveTimer = Mathf.Max(0, m_checkInsideCaveTimer - deltaTime);

        if (m_checkInsideCaveTimer <= 0)
        {
            // Throttled so the cave test runs at most every 0.25 seconds by default. With no
            // player it counts as outside, and the reverb fades out.
            m_isInsideCave = Player.Instance && Singleton<PhysicsManager>.Instance.IsPointInCave(Player.Instance.transform.position);
            m_checkInsideCaveTimer = caveReverbCheckPeriod;
        }

        // Full reverb is reached in caveReverbEnterDuration seconds (0.7) and released in
        // caveReverbExitDuration seconds (0.4). Clamp01 holds the amount between 0 and 1.
        m_caveReverbAmount = Mathf.Clamp01(m_caveReverbAmount + (m_isInsideCave ? (deltaTime / caveReverbEnterDuration) : (-deltaTime / caveReverbExitDuration)));

        SetCaveReverbPercent(m_caveReverbAmount);
    }

    private void SetCaveReverbPercent(float caveReverbPercent)
    {
        // -80 dB is effectively silent, so an amount of 0 mutes the wet reverb and an amount of 1
        // plays it at 0 dB.
        m_audioMixer.SetFloat(caveReverbMixLevelParameter, Mathf.Lerp(-80f, 0f, caveReverbPercent));
        // The dry level only dips slightly. At full reverb, t = 1 - 1 * 0.04 = 0.96, which lerps
        // to -400. At zero reverb it stays at 0.
        m_audioMixer.SetFloat(caveReverbDryLevelParameter, Mathf.Lerp(-10000f, 0f, 1 - caveReverbPercent * caveReverbDryDuck));
    }
}
