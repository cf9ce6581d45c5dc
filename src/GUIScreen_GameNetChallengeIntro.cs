using UnityEngine;

public class GUIScreen_GameNetChallengeIntro : GUIScreen
{
    public Sound[] beginSounds;

    public float timeTransitionDuration = 0.5f;
    public float flashChallengeDelay = 0.2f;
    public float flashSpeedScaleMax = 1.6f;

    /// <summary>
    /// Intro length: flash delay plus the flash audio at the current speed scale.
    /// </summary>
    public float TotalShowDuration { get { return flashChallengeDelay + GUIPiece.Get<GUIPiece_GameNetChallenge>().CalculateFlashAudioDuration(FlashSpeedScale); } }
    private float FlashSpeedScale { get
    {
        if (Mission.Instance is Mission_MultiplayerChallengeAttack)
        {
            Mission_MultiplayerChallengeAttack mission = Mission.Instance as Mission_MultiplayerChallengeAttack;
            // Flashes speed up as the match progresses, from 1 at the start to flashSpeedScaleMax
            // at full duration.
            float missionPercentageComplete = Singleton<NetClient>.Instance.ClientBlackboard.GetElapsedMissionTime() / mission.gameDuration;
            return Mathf.Lerp(1.0f, flashSpeedScaleMax, Mathf.Clamp01(missionPercentageComplete));
        }

        return 1.0f;
    } }

    private float m_initialTimeScale;
    private bool m_hasFlashedChallenge;

    public override void OnOpening()
    {
        base.OnOpening();

        GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowAttention();
        GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
        GUIPiece.Get<GUIPiece_GamePowerup>().Hide();

        m_hasFlashedChallenge = false;

        // The starting scale is remembered so the slowdown eases down from whatever speed was
        // active.
        m_initialTimeScale = Time.timeScale;
        TimeSpelraTixager.SetTimeScale("mp_challenge_intro", m_initialTimeScale);
    }

    public override void OnOpened()
    {
        base.OnOpened();
    }

    public override void OnClosing()
    {
        base.OnClosing();

        if (beginSounds.Length > 0)
        {
            Sound sound = beginSounds[Random.Range(0, beginSounds.Length)];
            SoundManager.Instance.PlaySound(sound, SoundGroup.UI);
        }

        TimeSpelraTixager.SetTimeScale("mp_challenge_intro", 1.0f);

        GUIPiece.Get<GUIPiece_GameNetChallenge>().HideAttention();
        GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();

        GUIPiece.Get<GUIPiece_GamePowerup>().Show();
    }

    public override void OnClosed()
    {
        base.OnClosed();
    }

    public override void OnUpdate()
    {
        // With a starting scale of 1 this eases from 1 to 0 over timeTransitionDuration; for
        // example halfway it gives 1 - sin(pi/4), about 0.29.
        TimeSpelraTixager.SetTimeScale("mp_challenge_intro", m_initialTimeScale * (1.0f - Mathf.Sin(Mathf.Min(1.0f, TimeSinceOpen / timeTransitionDuration) * Mathf.PI * 0.5f)));

        // Flashed once per opening after the delay.
        if (!m_hasFlashedChallenge && TimeSinceOpen >= flashChallengeDelay)
        {
            GUIPiece.Get<GUIPiece_GameNetChallenge>().Flash(FlashSpeedScale);
            m_hasFlashedChallenge = true;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }
}
