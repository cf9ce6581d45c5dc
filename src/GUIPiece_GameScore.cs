using UnityEngine;

/// <summary>
/// HUD score readouts for points, distance or time, plus stunt popups and the combo meter.
/// </summary>
public class GUIPiece_GameScore : GUIPiece
{
#region Inspector
    public int pointsLabelDifficultyOffset = -50;
    public int stuntSpacing = 130;
    public int maxActiveStunts = 10;
    public float comboBreakDuration = 1f;
    public float comboBreakRotationAmount = 15f;

    [Header("Points")]
    public GUITransition pointsTransition;
    public Transform pointsLabelPivot;
    public UILabel pointsLabel;
    public UISprite difficultySprite;
    public Color pointsLabelHighlightColour = Color.white;
    public GUIGameScoreStunt stuntPrefab;
    public Transform stuntNode;

    [Header("Combo")]
    public GUITransition comboTransition;
    public UILabel comboLabel;
    public UILabel comboMaxLabel;
    public Renderer[] comboFillRenderers;
    public Vector2Range comboFillScrollSpeed;
    public Texture easyComboFillTexture;
    public Texture hardComboFillTexture;
    public GameObject hardDifficultyObject;
    public GameObject comboGlassObject;
    public GameObject comboGlassBrokenObject;
    public Sound breakComboSound;

    [Header("Distance")]
    public GUITransition distanceTransition;
    public UILabel distanceLabel;

    [Header("Time")]
    public GUITransition timeTransition;
    public UILabel timeLabel;
#endregion

#region Members
    private static bool s_suppressStyleText;

    private Color m_pointsLabelStartColor;
    private Vector3 m_pointsLabelStartPosition;
    private Vector3 m_styleScoreStartPosition;

    private PoolList<GUIGameScoreStunt> m_stuntPool;

    private bool m_maxComboShown;
    private Vector2 m_currentComboFillScrollSpeed;
    private GoTween m_comboBreakTween;
    private Material m_currentFillMaterial;
#endregion
    
#region API
    public static bool SuppressStyleText
    {
        get
        {
            return s_suppressStyleText;
        }
        set
        {
            s_suppressStyleText = value;
        }
    }

    public void SetScore(int score, bool highlight = false)
    {
        if (Mission.Instance.Units == LeaderboardUnits.Point)
        {
            // Points are always a multiple of 10
            pointsLabel.text = (score - (score % 10)).ToString("N0");
        }
        else if (Mission.Instance.Units == LeaderboardUnits.Metre)
        {
            distanceLabel.text = score.ToString("N0");
        }
        else if (Mission.Instance.Units == LeaderboardUnits.Second)
        {
            // The score is in milliseconds here; integer division shows whole seconds, e.g. 5999
            // shows 5.
            timeLabel.text = (score / 1000).ToString("N0");
        }
        if (highlight)
        {
            HighlightScore();
        }
    }

    public void AddStuntPoints(int points, int combo, string stuntName, bool ignited, GUIGameScoreStunt.PointsAddedCallbackDelgate pointsAddedCallback)
    {
        // Combo is at least 1 so the stunt popup and callback never get zero.
        combo = Mathf.Max(1, combo);

        // When no popup can be shown, the points are still handed back at once through the
        // callback, so they are never lost.
        if (SuppressStyleText || !IsShowing || GUIScreen.Get<GUIScreen_GamePause>().IsOpen || m_stuntPool.IsFull)
        {
            pointsAddedCallback(points, combo);
            return;
        }

        var stunt = m_stuntPool.Spawn();
        stunt.Setup(points, combo, stuntName, ignited, pointsAddedCallback);

        // Extra stunts queue below the first, one spacing apart; the head is told to finish
        // quickly so the queue drains.
        if (m_stuntPool.Count > 1)
        {
            stunt.transform.localPosition = new Vector3(0, (m_stuntPool.Count - 1) * -stuntSpacing);
            m_stuntPool[0].ShortAndSweet = true;
        }
        else
        {
            stunt.transform.localPosition = Vector3.zero;
            // Only the first stunt animates straight away; later ones start from
            // OnFinishedAnimatingStunt.
            this.AnimateNextStuntAddPoints();
        }

        // Update combo
        this.UpdateCombo(combo);
    }

    public void BreakCombo()
    {
        if (comboTransition.IsShowing)
        {
            SoundManager.Instance.PlaySound(breakComboSound, SoundGroup.UI);
        }
        ClearAllStunts();
        comboGlassObject.SetActive(false);
        comboGlassBrokenObject.SetActive(true);
        comboMaxLabel.gameObject.SetActive(false);
        if (m_comboBreakTween != null)
        {
            Go.removeTween(m_comboBreakTween);
        }
        comboTransition.transform.localRotation = Quaternion.identity;
        // Tilts the meter while breaking; FinishBreakCombo then hides it after the same duration.
        m_comboBreakTween = Go.to(comboTransition.transform, comboBreakDuration, new GoTweenConfig().
            localRotation(new Vector3(0, 0, comboBreakRotationAmount)).
            setEaseType(GoEaseType.BackIn));
        // Cancels first so repeated breaks reset the hide timer instead of stacking calls.
        CancelInvoke("FinishBreakCombo");
        Invoke("FinishBreakCombo", comboBreakDuration);
    }

    private void FinishBreakCombo()
    {
        ClearComboFill();
        comboTransition.Hide();
        m_maxComboShown = false;
    }
#endregion

#region Internal
    private void ClearAllStunts()
    {
        if (m_stuntPool.Count == 0)
        {
            return;
        }

        m_stuntPool.DespawnAll();
    }

    /// <summary>
    /// Removing the head moves the rest up one slot, and the new head starts adding its points.
    /// </summary>
    private void OnFinishedAnimatingStunt(GUIGameScoreStunt stunt)
    {
        m_stuntPool.Despawn(stunt);

        for (int i = 0; i < m_stuntPool.Count; ++i)
        {
            m_stuntPool[i].AnimateMoveUp(stuntSpacing);
        }

        if (m_stuntPool.Count > 0)
        {
            if (m_stuntPool.Count > 1)
            {
                m_stuntPool[0].ShortAndSweet = true;
            }
            this.AnimateNextStuntAddPoints();
        }
    }

    private void AnimateNextStuntAddPoints()
    {
        var stunt = m_stuntPool[0];
        stunt.AnimateAddPoints();
    }

    private void UpdateCombo(int combo)
    {
        // Combos below the manager's minimum hide the meter.
        if (combo >= Singleton<StuntManager>.Instance.MinCombo)
        {
            comboLabel.text = combo.ToString();
            this.SetComboFill(combo);
            if (combo == Singleton<StuntManager>.Instance.MaxCombo)
            {
                if (!m_maxComboShown)
                {
                    m_maxComboShown = true;
                    Go.killAllTweensWithTarget(comboMaxLabel);
                    comboMaxLabel.alpha = 1f;
                    // Pulses forever between full and 0.35 alpha while at max combo;
                    // m_maxComboShown keeps it from restarting every stunt.
                    Go.to(comboMaxLabel, 0.5f, new GoTweenConfig().
                        floatProp("alpha", 0.35f).
                        setEaseType(GoEaseType.SineInOut).
                        setIterations(-1, GoLoopType.PingPong));
                    comboMaxLabel.gameObject.SetActive(true);
                }
            }
            else
            {
                m_maxComboShown = false;
                comboMaxLabel.gameObject.SetActive(false);
            }
            comboGlassObject.SetActive(true);
            comboGlassBrokenObject.SetActive(false);
            // A new combo cancels a pending break hide, so the meter stays up.
            CancelInvoke("FinishBreakCombo");
            comboTransition.transform.localRotation = Quaternion.identity;
            comboTransition.Show();
        }
        else
        {
            ClearComboFill();
            comboTransition.Hide();
            m_maxComboShown = false;
        }
    }

    private void SetComboFill(int combo)
    {
        float ratio = Singleton<StuntManager>.Instance.ComboFillRatio;
        // Maps the 0..1 fill ratio onto the renderers, showing one at a time, e.g. 0.6 with 5
        // renderers gives index 2.
        int fillIndex = Mathf.FloorToInt(ratio * (comboFillRenderers.Length - 1));
        for (int i = 0; i < comboFillRenderers.Length; ++i)
        {
            comboFillRenderers[i].enabled = (i == fillIndex);
        }
        m_currentComboFillScrollSpeed = comboFillScrollSpeed.GetValue((float)fillIndex / (comboFillRenderers.Length - 1));
        if (fillIndex >= 0)
        {
            m_currentFillMaterial = comboFillRenderers[fillIndex].material;
        }
    }

    private void ClearComboFill()
    {
        ListUtils.ForEach(comboFillRenderers, c => c.enabled = false);
    }

    private void HighlightScore()
    {
        pointsLabel.color = pointsLabelHighlightColour;
        pointsLabelPivot.localScale = Vector3.one;
        Go.killAllTweensWithTarget(pointsLabel);
        Go.killAllTweensWithTarget(pointsLabelPivot);
        Go.to(pointsLabel, 0.5f, new GoTweenConfig().
            colorProp("color", m_pointsLabelStartColor).
            setDelay(1f).
            setEaseType(GoEaseType.QuintOut));
        Go.to(pointsLabelPivot, 0.5f, new GoTweenConfig().
            setEaseType(GoEaseType.BackIn).
            scale(1.5f));
    }
#endregion

#region Overrides
    protected override void OnShowing()
    {
        base.OnShowing();
        switch (Mission.Instance.Units)
        {
        case LeaderboardUnits.Point: pointsTransition.Show(); break;
        case LeaderboardUnits.Metre: distanceTransition.Show(); break;
        case LeaderboardUnits.Second: timeTransition.Show(); break;
        default: break;
        }

        Difficulty difficulty = Singleton<RankManager>.Instance.CurrentDifficulty;
        if (difficulty == Difficulty.Hard)
        {
            pointsLabelPivot.localPosition = m_pointsLabelStartPosition + new Vector3(pointsLabelDifficultyOffset, 0);
            difficultySprite.gameObject.SetActive(true);
        }
        else
        {
            pointsLabelPivot.localPosition = m_pointsLabelStartPosition;
            difficultySprite.gameObject.SetActive(false);
        }

        for (int i = 0; i < comboFillRenderers.Length; ++i)
        {
            comboFillRenderers[i].material.mainTexture = (difficulty == Difficulty.Easy) ? easyComboFillTexture : hardComboFillTexture;
        }

        hardDifficultyObject.SetActive(difficulty == Difficulty.Hard);

        UpdateCombo(Singleton<StuntManager>.Instance.Combo);
    }

    protected override void OnHiding()
    {
        base.OnHiding();
        ClearAllStunts();
        Go.killAllTweensWithTarget(comboMaxLabel);
        if (m_comboBreakTween != null)
        {
            Go.removeTween(m_comboBreakTween);
            m_comboBreakTween = null;
            comboTransition.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Wraps each offset component back into 0..1 by whole units so the scrolling offset never
    /// grows.
    /// </summary>
    private void NormaliseUV(ref Vector2 offset)
    {
        while (offset.x < 0f) 
        {
            offset.x++;
        }
        while (offset.y < 0f) 
        {
            offset.y++;
        }
        while(offset.x > 1f)
        {
            offset.x--;
        }
        while(offset.y > 1f)
        {
            offset.y--;
        }
    }

    private void UpdateComboFillMaterial()
    {
        Vector2 uv = m_currentFillMaterial.mainTextureOffset + (m_currentComboFillScrollSpeed * Time.deltaTime);
        this.NormaliseUV(ref uv);
        m_currentFillMaterial.mainTextureOffset = uv;
    }

    private void InitStunt(GUIGameScoreStunt stunt)
    {
        stunt.FinishedAnimating += OnFinishedAnimatingStunt;
    }

    protected override void Awake()
    {
        base.Awake();
        // The pool caps visible stunts at maxActiveStunts; when full, AddStuntPoints skips the
        // popup.
        m_stuntPool = new PoolList<GUIGameScoreStunt>(stuntPrefab, stuntNode, maxActiveStunts, InitStunt);
    }

    protected override void Start()
    {
        base.Start();
        // Read in Start so HighlightScore and OnShowing have base colour and position to return
        // to.
        m_pointsLabelStartColor = pointsLabel.color;
        m_pointsLabelStartPosition = pointsLabelPivot.localPosition;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (SuppressStyleText || GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
        {
            this.ClearAllStunts();
        }
        // Scrolls the fill only while the meter is shown and not broken.
        if (comboTransition.IsShowing && !comboGlassBrokenObject.activeSelf && m_currentFillMaterial)
        {
            this.UpdateComboFillMaterial();
        }
    }
#endregion
}
