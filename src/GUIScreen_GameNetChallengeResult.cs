/*
 * Shows a multiplayer challenge result by easing game time to a stop and then revealing each
 * player's challenge placement one after another. Opening records the current time scale and swaps
 * the challenge, points and powerup pieces into result mode. Each frame, OnUpdate writes the eased
 * scale under the "mp_challenge_result" key and then drives the state machine. Closing reverses
 * the piece changes, and the scale entry is set back to 1 only once the screen has fully closed.
 */
using UnityEngine;

public class GUIScreen_GameNetChallengeResult : GUIScreen
{
    public float showPointsDelay = 0.4f;
    public float showPointsDuration = 1.0f;
    public float finalWaitDuration = 2.0f;
    public float timeTransitionDuration = 0.5f;

    private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();

    /// <summary>
    /// Default total is 0.4 + 1.0 + 2.0 = 3.4 seconds; finalWaitDuration is read only here.
    /// </summary>
    public float TotalShowDuration { get { return showPointsDelay + showPointsDuration + finalWaitDuration; } }

    private enum State
    {
        SlowTime,
        ShowPoints,
    }

    /// <summary>
    /// Captured on opening so the slowdown curve starts from whatever scale was active then.
    /// </summary>
    private float m_initialTimeScale;

    public override void OnOpening()
    {
        base.OnOpening();

        GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowAttention();
        GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
        GUIPiece.Get<GUIPiece_GamePowerup>().Hide();

        m_state.SetState(State.SlowTime);

        m_initialTimeScale = Time.timeScale;
        TimeSpelraTixager.SetTimeScale("mp_challenge_result", m_initialTimeScale);
    }

    public override void OnClosing()
    {
        base.OnClosing();

        GUIPiece_GameNetPoints pointsPiece = GUIPiece.Get<GUIPiece_GameNetPoints>();
        for (int i = 0; i < pointsPiece.playerPointsList.ElementCount; i++)
        {
            GUIElement_GameNetPlayerPoints playerPointsElement = pointsPiece.playerPointsList.GetElementAt<GUIElement_GameNetPlayerPoints>(i);
            playerPointsElement.HideChallengePlacement();
        }

        GUIPiece.Get<GUIPiece_GameNetChallenge>().HideAttention();
        GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
        GUIPiece.Get<GUIPiece_GamePowerup>().Show();
    }

    public override void OnClosed()
    {
        base.OnClosed();
        // Resets to 1, not to the captured initial scale.
        TimeSpelraTixager.SetTimeScale("mp_challenge_result", 1.0f);
    }

    public override void OnUpdate()
    {
        // Scale is initial × (1 − sin(min(1, t/d)·π/2)); with d = 0.5 and t = 0.25 it is about
        // 0.29 × initial, and from t = 0.5 onward it is 0.
        TimeSpelraTixager.SetTimeScale("mp_challenge_result", m_initialTimeScale * (1.0f - Mathf.Sin(Mathf.Min(1.0f, TimeSinceOpen / timeTransitionDuration) * Mathf.PI * 0.5f)));

        m_state.UpdateState();
    }

    protected override void Awake()
    {
        base.Awake();

        // Subscribed in Awake, before any OnOpening can set a state.
        m_state.StateEntered += OnStateEntered;
        m_state.StateExited += OnStateExited;
        m_state.StateUpdated += OnStateUpdated;
    }

    private void OnStateEntered(State state)
    {
    }

    private void OnStateExited(State state, State nextState)
    {
    }

    private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {
        switch(state)
        {
            case State.SlowTime:
            {
                // Real time is used because game time is being slowed toward zero.
                if (stateRealTime >= showPointsDelay)
                {
                    m_state.SetState(State.ShowPoints);
                }

                break;
            }

            case State.ShowPoints:
            {
                GUIPiece_GameNetPoints pointsPiece = GUIPiece.Get<GUIPiece_GameNetPoints>();
                for (int i = 0; i < pointsPiece.playerPointsList.ElementCount; i++)
                {
                    GUIElement_GameNetPlayerPoints playerPointsElement = pointsPiece.playerPointsList.GetElementAt<GUIElement_GameNetPlayerPoints>(i);
                    if (playerPointsElement.IsShowingAddedPoints)
                    {
                        continue;
                    }

                    // Staggers reveals by index: with four players and a 1 second duration,
                    // elements appear at 0, 0.25, 0.5 and 0.75 seconds, so the last one appears
                    // before the duration ends.
                    float pointsShowPercentage = (float)i / (float)pointsPiece.playerPointsList.ElementCount;
                    if (stateRealTime >= showPointsDuration * pointsShowPercentage)
                    {
                        playerPointsElement.ShowChallengePlacement();
                    }
                }

                break;
            }
        }
    }
}
