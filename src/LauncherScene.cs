using System.Collections;
using UnityEngine;

public class LauncherScene : MonoBehaviour
{
    public Bundle[] bundles;

    public Camera sceneCamera;
    public ModelRenderer model;
    public bool enableModelLookAt;
    public SoundEffect[] loopingSoundEffects;
    public SoundEffect introSoundEffect;
    public Sound[] introSounds;
    public float introSoundDelay;
    public Sound[] frontFootstepSounds;
    public Sound[] backFootstepSounds;
    public Transform animatedNode;
    public ModelRenderer[] harnessedModels;
    
    public Color backgroundColorStart = Color.white;
    public Color backgroundColourEnd = Color.white;

    public float backgroundFadeDuration = 0.5f;
    public GoEaseType backgroundFadeEaseType = GoEaseType.SineInOut;

    public float modelAnimSpeed = 0.6f;

    public float maxLoopingSoundEffectVolume = 0.6f;
    public float animatedNodeMoveSpeed = 10f;
    public float soundFadeDuration = 0.5f;
    public float totalDuration = 2f;

    public bool IsDone
    {
        get { return m_isDone; }
    }

    float m_timer;
    bool m_isDone;
    Transform[] m_harnessNodes;

    public void StartAnimating()
    {
        StartCoroutine(Run());
    }

    void OnFootstepped(FootstepType footstepType)
    {
        if (!SoundManager.Instance.SFXEnabled)
        {
            return;
        }

        switch (footstepType)
        {
            case FootstepType.Front:
                if (frontFootstepSounds.Length > 0)
                {
                    model.GetComponent<AudioSource>().PlayOneShot(frontFootstepSounds[Random.Range(0, frontFootstepSounds.Length)].clip);
                }
                break;
            case FootstepType.Back:
                if (backFootstepSounds.Length > 0)
                {
                    model.GetComponent<AudioSource>().PlayOneShot(backFootstepSounds[Random.Range(0, backFootstepSounds.Length)].clip);
                }
                break;
        }
    }

    void PlayIntroSound()
    {
        if (introSounds.Length > 0)
        {
            introSoundEffect.PlayRandomSound(introSounds);
        }
        else if (introSoundEffect.sound)
        {
            introSoundEffect.PlaySound();
        }
    }

    void Awake()
    {
        sceneCamera.backgroundColor = backgroundColorStart;
    }

    void Start()
    {
        MainCamera.Instance.IsDrawingEnabled = false;
        MainCamera.Instance.IsAudioListenerEnabled = false;
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        StopAllCoroutines();
        
        MainCamera.Instance.IsDrawingEnabled = true;
        MainCamera.Instance.IsAudioListenerEnabled = true;
        MainCamera.Instance.EnableModelLookAt = false;
    }

    IEnumerator Run()
    {
        // Waits one frame so the Start of this and other objects has run before the main camera is
        // switched off again.
        yield return 0;

        MainCamera.Instance.IsDrawingEnabled = false;
        MainCamera.Instance.IsAudioListenerEnabled = false;
        MainCamera.Instance.EnableModelLookAt = enableModelLookAt;

        if (model.Mesh.AnimEventHandler)
        {
            model.Mesh.AnimEventHandler.Footstepped += OnFootstepped;
        }

        model.SetFloat("speed", modelAnimSpeed);

        animatedNode.localPosition = Vector3.zero;

        if (SoundManager.Instance.SFXEnabled)
        {
            // Looping effects start silent and are faded up by the timed loop below.
            Invoke("PlayIntroSound", introSoundDelay);
            foreach (SoundEffect soundEffect in loopingSoundEffects)
            {
                soundEffect.AudioSource.volume = 0.0f;
                soundEffect.PlaySound();
            }
        }

        if (harnessedModels.Length > 0)
        {
            m_harnessNodes = new Transform[harnessedModels.Length];
            for (int i = 0; i < harnessedModels.Length; i++)
            {
                m_harnessNodes[i] = harnessedModels[i].FindNode("harness");
            }
        }

        // The background fade runs to completion before the timed part starts; m_timer is then
        // reset, so both durations add up.
        while (m_timer < backgroundFadeDuration)
        {
            float fadeRatio = MathUtils.GetEaseRatio(backgroundFadeEaseType, m_timer, backgroundFadeDuration);
            sceneCamera.backgroundColor = Color.Lerp(backgroundColorStart, backgroundColourEnd, fadeRatio);
            m_timer += Time.deltaTime;
            yield return 0;
        }
        
        // Sets the final colour exactly, since the last loop step stops short of a ratio of 1.
        sceneCamera.backgroundColor = backgroundColourEnd;
        m_timer = 0;

        while (m_timer < totalDuration)
        {
            // fade in/out sound
            if (m_timer < soundFadeDuration)
            {
                float volume = m_timer / soundFadeDuration * maxLoopingSoundEffectVolume;
                foreach (SoundEffect soundEffect in loopingSoundEffects)
                {
                    soundEffect.AudioSource.volume = volume;
                }
            }
            else
            {
                // The fade-out is bounded at full volume until the last soundFadeDuration. With 2
                // s total and 0.5 s fade, volume stays at max until 1.5 s, then falls to 0.
                float volume = Mathf.Min(1.0f, (totalDuration - m_timer) / soundFadeDuration) * maxLoopingSoundEffectVolume;
                foreach (SoundEffect soundEffect in loopingSoundEffects)
                {
                    soundEffect.AudioSource.volume = volume;
                }
            }
            
            // update running node
            animatedNode.localPosition += Vector3.right * (animatedNodeMoveSpeed * Time.deltaTime);

            // update harness
            if (m_harnessNodes != null)
            {
                // Each harness node is stretched and turned toward the next one; the last node
                // only serves as a target.
                for (int i = 0; i < m_harnessNodes.Length - 1; i++)
                {
                    Vector3 dir = (m_harnessNodes[i + 1].position - m_harnessNodes[i].position);
                    float distance = dir.magnitude;
                    // Guards against dividing by zero when two nodes overlap; the direction then
                    // stays unnormalised.
                    if (distance > Mathf.Epsilon)
                    {
                        dir *= 1.0f / distance;
                    }

                    Vector3 harnessScale = m_harnessNodes[i].localScale;
                    harnessScale.z = distance;
                    m_harnessNodes[i].localScale = harnessScale;
                    m_harnessNodes[i].rotation = Quaternion.LookRotation(dir);
                }
            }

            m_timer += Time.deltaTime;
            yield return 0;
        }

        // IsDone is set only when the screen fade-out finishes, not when the loop ends.
        Singleton<ScreenTransitionManager>.Instance.FadeOut(delegate()
        {
            m_isDone = true;
        }, string.Empty);

        animatedNode.gameObject.SetActive(false);
        MainCamera.Instance.EnableModelLookAt = false;
    }
}
