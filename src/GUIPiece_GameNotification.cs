using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the next target score to beat and a threat warning that grows, glows and shakes as the
/// threat closes on the player.
/// </summary>
public class GUIPiece_GameNotification : GUIPiece
{
    private enum State
    {
        Idle,
        ShowingTargetScore,
        ShowingTargetScoreComplete,
        HidingTargetScore,
    }

    private enum DisplayMode
    {
        InGame,
        Pause,
    }

    private enum ThreatState
    {
        None,
        Alarm,
        Far,
    }

    public float targetScorePreviewAdvanceTime = 40;
    public float targetScoreCloseAdvanceTime = 10;
    public float targetScoreMinShowDuration = 2;
    public float targetScoreCompleteShowDuration = 2;
    public float targetScoreInitialDelay = 3;
    public float scoreHistoryWindowLength = 10;
    public int scoreHistorySampleCount = 5;

    public GUITransition eventTransition;

    [Header("Target score")]
    public GUIElement_GameTargetScore targetScoreElement;
    public GUITransition targetScoreTransition;

    [Header("Threat")]
    public GUITransition threatAdjustmentTransition;
    public GUITransition threatVisibleTransition;
    public Transform threatScalePivot;
    public Transform threatAlarmPivot;
    public GUIThreatWidget[] threatWidgets;

    /// <summary>
    /// Showing below 70 and hiding only above 90 leaves a band where the warning keeps its last
    /// visibility, so it does not flicker at one edge.
    /// </summary>
    public float threatShowDistance = 70;
    public float threatAlarmDistance = 50;
    public float threatHideDistance = 90;
    public float threatShakeAngle = 7;
    public float threatShakeOffset = 5;
    public FloatRange threatFarScale = new FloatRange(0.8f, 1f);
    public float threatAlarmScale = 1.4f;
    public float threatScaleFilter = 4;
    public FloatRange threatGlowAlpha = new FloatRange(0.5f, 1f);
    public float threatGlowShowPeriod = 1;
    public float threatGlowHideDuration = 0.25f;
    public GoEaseType threatGlowEaseInType = GoEaseType.QuintOut;
    public GoEaseType threatGlowEaseOutType = GoEaseType.QuintIn;
    public float threatGlowDimFilter = 4;

    private State m_state;
    private float m_stateStartTime;

    private List<TargetScore> m_targetScoreList = new List<TargetScore>();
    private TargetScore m_targetScore = null;
    private bool m_allScoresBeaten;
    private int m_currentScore = 0;
    private bool m_hasShownTargetScore;
    private float m_initialDelay;
    private List<int> m_scoreHistory = new List<int>();
    private float m_scoreHistorySampleTime = 0;

    private ThreatState m_threatState;
    private GUIThreatWidget m_currentThreatWidget; // the currently visible threat widget
    private bool m_hasInitialisedThreat;
    private AbstractGoTween m_glowShowingTween;
    private AbstractGoTween m_glowHidingTween;

    private DisplayMode m_displayMode;

    public bool IsShowingTargetScore
    {
        get
        {
            return IsShowing && (m_state == State.ShowingTargetScore || m_state == State.ShowingTargetScoreComplete);
        }
    }

    private float StateTime
    {
        get
        {
            return Time.realtimeSinceStartup - m_stateStartTime;
        }
    }

    private bool IsTargetScoreState(State state)
    {
        return (state == State.ShowingTargetScore || state == State.ShowingTargetScoreComplete || state == State.HidingTargetScore);
    }

    private static float CalculateScoreIncreaseRate(List<int> scoreHistory, float historyInterval)
    {
        // With fewer than two samples there is no span to measure, so the rate is zero.
        if (scoreHistory.Count < 2)
        {
            return 0;
        }

        // The rate of change of the score is the ratio between the total change in score (i.e. highest track score in history minus the lowest)
        // and the duration of the history period

        return (scoreHistory[scoreHistory.Count - 1] - scoreHistory[0]) / ((scoreHistory.Count - 1) * historyInterval);
    }

    private bool EstimateTimeToAchieveTargetScore(out float estimatedTime)
    {
        if (m_targetScore == null)
        {
            estimatedTime = 0;
            return false;
        }

        // The sample interval matches the one used when recording history, 10 / 5 = 2 seconds by
        // default.
        float rate = CalculateScoreIncreaseRate(m_scoreHistory, scoreHistoryWindowLength / scoreHistorySampleCount);
        // A flat or falling score gives no finite estimate, so no time is reported.
        if (rate <= Mathf.Epsilon)
        {
            estimatedTime = 0;
            return false;
        }

        // Integer difference over the rate: 1000 points short at 50 per second gives 20 seconds.
        int deltaScore = m_targetScore.Score - m_currentScore;
        estimatedTime = deltaScore / rate;

        return true;
    }

    private bool CanPreviewScore()
    {
        if (m_targetScore == null || m_scoreHistory.Count < 2)
        {
            return false;
        }

        float estimatedTime;
        if (!EstimateTimeToAchieveTargetScore(out estimatedTime))
        {
            return false;
        }

        // Within the preview time the target is raised once per target; the close check below can
        // raise it again.
        return (estimatedTime <= targetScorePreviewAdvanceTime);
    }

    private bool IsScoreClose()
    {
        if (m_targetScore == null || m_scoreHistory.Count < 2)
        {
            return false;
        }

        float estimatedTime;
        if (!EstimateTimeToAchieveTargetScore(out estimatedTime))
        {
            return false;
        }

        return (estimatedTime <= targetScoreCloseAdvanceTime);
    }

    private bool CanHideTargetScore()
    {
        return true;
    }

    private void GetNextTargetScore()
    {
        if (m_allScoresBeaten)
        {
            return;
        }

        // Takes the first unbeaten score in list order, so the list is expected to be sorted from
        // easiest to hardest.
        m_targetScore = m_targetScoreList.Find(delegate(TargetScore s)
        {
            return !s.IsBeaten;
        });

        if (m_targetScore != null)
        {
            targetScoreElement.SetupScore(m_targetScore);
            m_hasShownTargetScore = false; // raise target score again
        }
        else
        {
            // Once none remain this stops searching until new scores are set or the piece is shown
            // again.
            m_allScoresBeaten = true;
        }
    }

    private void ShowTargetScore(bool force)
    {
        if (m_targetScore == null)
        {
            GetNextTargetScore();
        }

        if (m_targetScore != null)
        {
            // Force is used on pause; a close score re-shows even if the target was already
            // previewed.
            if (force || (!m_hasShownTargetScore && CanPreviewScore()) || IsScoreClose())
            {
                SetState(State.ShowingTargetScore);
                m_hasShownTargetScore = true;
            }
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        m_stateStartTime = Time.realtimeSinceStartup;

        if (IsTargetScoreState(state))
        {
            if (state == State.HidingTargetScore)
            {
                targetScoreTransition.Hide();
            }
            else
            {
                targetScoreTransition.Show();
            }
        }

        // The threat warning is nudged aside whenever any target score state is active, including
        // while it hides.
        if (state == State.Idle)
        {
            threatAdjustmentTransition.Hide();
        }
        else
        {
            threatAdjustmentTransition.Show();
        }
    }

    private void UpdateIdle()
    {
        switch (m_displayMode)
        {
            case DisplayMode.InGame:
            {
                // The initial delay counts down with scaled time, so it does not run while the
                // game is paused.
                if (m_initialDelay == 0)
                {
                    ShowTargetScore(false);
                }
                else
                {
                    m_initialDelay = Mathf.Max(0, m_initialDelay - Time.deltaTime);
                }

                break;
            }
            case DisplayMode.Pause:
            {
                // default to idle: will force target score on pause
                break;
            }
        }
    }

    private void UpdateShowingTargetScore()
    {
        if (CanHideTargetScore())
        {
            // Beating the score marks it and clears it so the next unbeaten target is picked when
            // idle again.
            if (m_targetScore != null && m_currentScore >= m_targetScore.Score)
            {
                // score has been beaten

                if (m_targetScore != null)
                {
                    m_targetScore.IsBeaten = true;
                    m_targetScore = null;
                }

                SetState(State.ShowingTargetScoreComplete);
            }
            else if (m_displayMode != DisplayMode.Pause) // wait for user to press continue
            {
                // The panel stays until its show transition plus the minimum duration has passed
                // and the target is no longer close.
                if (StateTime > targetScoreTransition.showDuration + targetScoreMinShowDuration && !IsScoreClose())
                {
                    SetState(State.HidingTargetScore);
                }
            }
        }
    }

    private void UpdateShowingTargetScoreComplete()
    {
        if (StateTime > targetScoreTransition.showDuration + targetScoreCompleteShowDuration)
        {
            SetState(State.HidingTargetScore);
        }
    }

    private void UpdateHidingTargetScore()
    {
        if (StateTime > targetScoreTransition.hideDuration)
        {
            SetState(State.Idle);
        }
    }

    public void SetTargetScores(List<TargetScore> targetScores)
    {
        ClearTargetScores();
        m_targetScoreList.AddRange(targetScores);
        m_allScoresBeaten = false;
    }

    public void ClearTargetScores()
    {
        m_targetScoreList.Clear();
        m_targetScore = null;
    }

    public void SetScore(int score)
    {
        m_currentScore = score;
        targetScoreElement.PlayerScore = score;
    }

    public void ShowForGame()
    {
        m_displayMode = DisplayMode.InGame;
        Show();
    }

    public void ShowForPause()
    {
        m_displayMode = DisplayMode.Pause;
        Show();

        ShowTargetScore(true);
        // A small nonzero delay skips the immediate re-show on resume; the next idle frames count
        // it down to zero.
        m_initialDelay = 0.1f; // don't show again after resume
    }

    public void HideNotification()
    {
        switch (m_state)
        {
            case State.ShowingTargetScore:
            {
                SetState(State.HidingTargetScore);
                break;
            }
            case State.ShowingTargetScoreComplete:
            {
                SetState(State.HidingTargetScore);
                break;
            }
        }
    }

    private void UpdateThreatIndicator()
    {
        if (Threat.Instance)
        {
            // In pause mode the warning is hidden while the main camera is flipped horizontally.
            if (m_displayMode == DisplayMode.InGame || !MainCamera.Instance.FlipHorizontal)
            {
                // Widgets and glow tweens are set up once per showing, matched by the widget name
                // against the threat category.
                if (!m_hasInitialisedThreat)
                {
                    foreach (GUIThreatWidget widget in threatWidgets)
                    {
                        if (widget.name == Threat.Instance.category)
                        {
                            m_currentThreatWidget = widget;
                            widget.gameObject.SetActive(true);
                        }
                        else
                        {
                            widget.gameObject.SetActive(false);
                        }
                    }

                    // The glow loops forever between the maximum and minimum alpha, each leg
                    // taking the show period.
                    m_glowShowingTween = new GoTweenChain(new GoTweenCollectionConfig().setIterations(-1, GoLoopType.RestartFromBeginning))
                                    .append(new GoTween(m_currentThreatWidget.glow, threatGlowShowPeriod, new GoTweenConfig().floatProp("alpha", threatGlowAlpha.max, false).setEaseType(threatGlowEaseInType)))
                                    .append(new GoTween(m_currentThreatWidget.glow, threatGlowShowPeriod, new GoTweenConfig().floatProp("alpha", threatGlowAlpha.min, false).setEaseType(threatGlowEaseOutType)));

                    m_glowHidingTween = new GoTween(m_currentThreatWidget.glow, threatGlowHideDuration, new GoTweenConfig().floatProp("alpha", 0, false).setEaseType(threatGlowEaseOutType));

                    m_hasInitialisedThreat = true;
                    m_threatState = ThreatState.None;
                }

                // Get distance from end of track
                float distanceFromEnd = float.MaxValue;
                if (Player.Instance)
                {
                    // Distance is clamped at zero so a threat that has passed the player still
                    // counts as touching.
                    distanceFromEnd = Mathf.Max(0, Player.Instance.transform.position.x - Threat.Instance.transform.position.x);
                }
                else if (Mission.Instance.CurrentDistance == 0)
                {
                    // Without a player, before any distance is covered, the threat is measured
                    // from the origin.
                    distanceFromEnd = Mathf.Max(0, -Threat.Instance.transform.position.x);
                }

                if (distanceFromEnd < threatShowDistance)
                {
                    threatVisibleTransition.Show();

                    float newScale = 1;

                    // The alarm needs a nonzero delta time so the shake and glow do not start
                    // while time is frozen.
                    if (distanceFromEnd < threatAlarmDistance && Time.deltaTime > float.Epsilon)
                    {
                        // Tweens restart only on entering the alarm, so the loop is not restarted
                        // every frame.
                        if (m_threatState != ThreatState.Alarm)
                        {
                            m_glowShowingTween.restart(true);
                            m_glowHidingTween.pause();
                        }

                        m_threatState = ThreatState.Alarm;
                        newScale = threatAlarmScale;

                        // Shake it
                        threatAlarmPivot.localRotation = Quaternion.AngleAxis(Random.Range(-threatShakeAngle, threatShakeAngle), Vector3.forward);
                        threatAlarmPivot.localPosition = new Vector3(Random.Range(-threatShakeOffset, threatShakeOffset), Random.Range(-threatShakeOffset, threatShakeOffset));
                    }
                    else
                    {
                        if (m_threatState == ThreatState.Alarm)
                        {
                            m_glowShowingTween.pause();
                            m_glowHidingTween.restart(true);
                        }

                        m_threatState = ThreatState.Far;
                        // The scale grows across the band from show to alarm distance: at 60 with
                        // 70 and 50 the fraction is 0.5, giving 0.9 with the default range.
                        newScale = threatFarScale.GetValue((threatShowDistance - distanceFromEnd) / (threatShowDistance - threatAlarmDistance));

                        threatAlarmPivot.localRotation = Quaternion.identity;
                        threatAlarmPivot.localPosition = Vector3.zero;

                        // Turn down glow
                        m_currentThreatWidget.glow.alpha = Mathf.Lerp(m_currentThreatWidget.glow.alpha, 0, threatGlowDimFilter * Time.unscaledDeltaTime);

                    }

                    // Pulse to size
                    threatScalePivot.localScale = Vector3.Lerp(threatScalePivot.localScale, Vector3.one * newScale, threatScaleFilter * Time.unscaledDeltaTime);
                }
                else if (distanceFromEnd > threatHideDistance)
                {
                    if (m_threatState == ThreatState.Alarm)
                    {
                        m_glowShowingTween.pause();
                        m_glowHidingTween.play();
                    }

                    m_threatState = ThreatState.None;

                    threatVisibleTransition.Hide();

                    // snap the size to the right values
                    if (threatVisibleTransition.IsHidden)
                    {
                        threatScalePivot.localScale = Vector3.one;
                    }
                }
            }
            else
            {
                threatVisibleTransition.Hide();
            }
        }
        else
        {
            threatVisibleTransition.Hide();
        }
    }

    //
    // GUIPiece Overrides
    //
    protected override void OnShowing()
    {
        base.OnShowing();
        // Transitions snap hidden so a new showing starts from a clean idle state.
        targetScoreTransition.SnapHide();
        threatAdjustmentTransition.SnapHide();

        // Warning position will drift if we don't reset it here!!
        threatScalePivot.localScale = Vector3.one;

        m_hasInitialisedThreat = false;

        m_state = State.Idle;
        m_stateStartTime = 0;

        m_allScoresBeaten = false;
        m_targetScore = null;
        m_hasShownTargetScore = false;
        m_initialDelay = targetScoreInitialDelay;

        m_currentScore = 0;

        // The first sample is taken on the next update, then one every window length divided by
        // sample count.
        m_scoreHistorySampleTime = Time.time;
        m_scoreHistory.Clear();
    }

    protected override void OnHiding()
    {
        base.OnHiding();
        if (m_glowShowingTween != null)
        {
            // The glow tweens are rebuilt on the next showing, so the old ones are destroyed here.
            m_glowShowingTween.destroy();
        }
        if (m_glowHidingTween != null)
        {
            m_glowHidingTween.destroy();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        eventTransition.SetVisible(GUIPiece.Get<GUIPiece_GameEvent>().IsShowing, false);

        // Record score history
        if (Time.time >= m_scoreHistorySampleTime)
        {
            // Keeps at most the sample count, dropping the oldest so the history spans a fixed
            // window.
            if (m_scoreHistory.Count >= scoreHistorySampleCount)
            {
                m_scoreHistory.RemoveAt(0);
            }

            m_scoreHistory.Add(m_currentScore);
            // Advances by a fixed step instead of resetting to now, so a long frame takes catch-up
            // samples on later frames.
            m_scoreHistorySampleTime += scoreHistoryWindowLength / scoreHistorySampleCount;
        }

        switch (m_state)
        {
            case State.Idle: UpdateIdle(); break;
            case State.ShowingTargetScore: UpdateShowingTargetScore(); break;
            case State.ShowingTargetScoreComplete: UpdateShowingTargetScoreComplete(); break;
            case State.HidingTargetScore: UpdateHidingTargetScore(); break;
        }

        // The threat indicator updates after the state machine so it sees this frame's state
        // changes.
        UpdateThreatIndicator();
    }
}
