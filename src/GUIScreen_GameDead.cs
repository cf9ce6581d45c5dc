using UnityEngine;

/// <summary>
/// Crash screen: slows time, offers a second-chance booster for a limited real-time window, then
/// restores time and raises Finished.
/// </summary>
public class GUIScreen_GameDead : GUIScreen
{
    public GUITransition secondChanceTransition;
    public GUIElementList boosterList;

    public Transform timerPivot;
    public UISprite fillSprite;

    [Header("Buy popup")]
    public GUITransition buyPopupTransition;

    public UISprite boosterIconSprite;
    public UILabel boosterNameLabel;
    public UILabel boosterCostLabel;

    public GUIButton watchVideoButton;
    public GUIButton playGameButton;
    public GUIButton buyBoosterButton;
    public Transform buttonBaseNode;

    public UITexture window;
    public GUIButton cancelButton;

    public System.Action<Item_Booster> SecondChanceUsed;
    public System.Action Finished;

    public float timeScale = 0.15f;
    public float slowDownDuration = 1.0f;
    public float waitDuration = 1.0f;
    public float speedUpDuration = 1.0f;
    public float finishDuration = 1.0f;

    [Header("Second chance")]
    public int minRankForSecondChance = 2;

    public float secondChanceDuration = 3.0f;
    public float timerShakeAngle = 7.0f;
    public float timerShakeOffset = 5.0f;
    public string adZoneId = "second_chance";
    public int giftBoosterCount = 1;
    public int buttonOffset = 278;
    public int windowBaseHeight = 582;

    private Item_Booster m_selectedBoosterItem;
    private bool m_canShowVideoAd = false;
    private bool m_canShowPlayableAd = false;
    
    public override bool AllowFlipCommentatorHorizontal { get { return true; } }

    private enum State
    {
        SlowingDown,
        WaitingForSecondChance,
        WaitingToBuySecondChance,
        WatchingVideoForSecondChance,
        WaitingForABit,
        SpeedingUp,
        Finishing,
    }

    private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

    /// <summary>
    /// Returning true only once the player is gone; while the player exists the camera is left to
    /// its normal behaviour.
    /// </summary>
    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        if (!Player.Instance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shake is suppressed while the buy popup or an ad is up, since time is frozen or paused
    /// there.
    /// </summary>
    public override bool UseCameraShake()
    {
        return (m_stateMachine.State != State.WaitingToBuySecondChance &&
                m_stateMachine.State != State.WatchingVideoForSecondChance);
    }

    /// <summary>
    /// Uses the same conditions as the booster list so ads are only cached when a second chance
    /// could be offered.
    /// </summary>
    public void CacheSecondChanceAd()
    {
        if (Mission.Instance.AllowSecondChanceItem
            && !Mission.Instance.HasUsedSecondChance
            && Mission.Instance.secondChanceBoosters.Count > 0
            && Singleton<RankManager>.Instance.CurrentRank >= minRankForSecondChance)
        {
            AdManager.CacheAd(adZoneId, AdType.Video);
            AdManager.CacheAd(adZoneId, AdType.Playable);
        }
    }

    public override void OnOpening()
    {
        base.OnOpening();

        m_stateMachine.SetState(State.SlowingDown);
    }

    private void OnBoosterButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.WaitingForSecondChance)
        {
            GUIElement_GameBooster selectedBoosterElement = boosterList.FindElement<GUIElement_GameBooster>(
                    delegate(GUIElement_GameBooster b)
                    {
                        return b.button == button;
                    });

            // An empty booster opens the buy popup with time fully stopped; a stocked one is used
            // at once.
            if (selectedBoosterElement.BoosterItem.CurrentCount <= 0)
            {
                TimeSpelraTixager.SetTimeScale("game_dead", 0.0f);
                m_selectedBoosterItem = selectedBoosterElement.BoosterItem;

                GUIUtils.SetTerm(boosterNameLabel, m_selectedBoosterItem.displayName);
                boosterIconSprite.spriteName = m_selectedBoosterItem.iconName;
                boosterCostLabel.text = m_selectedBoosterItem.CurrentCost.ToString("N0");

                // Position buttons based on which buttons are enabled.
                int buttonOffset = 0;

                if (m_canShowVideoAd)
                {
                    watchVideoButton.gameObject.SetActive(true);
                    // Each shown button is placed one buttonOffset below the previous, e.g. with
                    // 278 and all three shown the buy button sits 556 below the base node.
                    watchVideoButton.transform.localPosition = buttonBaseNode.localPosition + new Vector3(0.0f, -buttonOffset);
                    buttonOffset += this.buttonOffset;
                }
                else
                {
                    watchVideoButton.gameObject.SetActive(false);
                }

                if (m_canShowPlayableAd)
                {
                    playGameButton.gameObject.SetActive(true);
                    playGameButton.transform.localPosition = buttonBaseNode.localPosition + new Vector3(0.0f, -buttonOffset);
                    buttonOffset += this.buttonOffset;
                }
                else
                {
                    playGameButton.gameObject.SetActive(false);
                }

                if (SaveGameManager.Coins >= m_selectedBoosterItem.CurrentCost)
                {
                    buyBoosterButton.gameObject.SetActive(true);
                    buyBoosterButton.transform.localPosition = buttonBaseNode.localPosition + new Vector3(0.0f, -buttonOffset);
                    buttonOffset += this.buttonOffset;
                }
                else
                {
                    buyBoosterButton.gameObject.SetActive(false);
                }

                // The window grows by the total offset, so with two buttons and the defaults it is
                // 582 + 556 = 1138 high.
                window.height = windowBaseHeight + buttonOffset;

                buyPopupTransition.Show();
                secondChanceTransition.Hide();
                
                // Focus goes to the first visible button in top-to-bottom order for controller
                // navigation.
                if (m_canShowVideoAd)
                    UICamera.selectedObject = watchVideoButton.gameObject;
                else if (m_canShowPlayableAd)
                    UICamera.selectedObject = playGameButton.gameObject;
                else
                    UICamera.selectedObject = buyBoosterButton.gameObject;

                m_stateMachine.SetState(State.WaitingToBuySecondChance);
            }
            else
            {
                UseSecondChance(selectedBoosterElement.BoosterItem);
            }
        }
    }

    private void OnAdButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.WaitingToBuySecondChance)
        {
            buyPopupTransition.Hide();
            m_stateMachine.SetState(State.WatchingVideoForSecondChance);

            // Both ad buttons share this handler; the clicked button decides the ad type.
            AdType adType = button == watchVideoButton ? AdType.Video : AdType.Playable;

            // The callback may arrive later; the state was already moved so repeated clicks are
            // ignored.
            AdManager.ShowAd(adZoneId, adType, delegate(bool result)
            {
                if (result)
                {
                    AnalyticsManager.SendEvent("ad_gift",
                        "zone",     adZoneId,
                        "ad_type",  adType,
                        "reward",   string.Format("{0}+{1}", m_selectedBoosterItem.name, giftBoosterCount));

                    // Credit the booster
                    string transactionId = SaveGameManager.GenerateUniqueTransactionId("ad-");
                    // Credits one booster at zero cost so that UseSecondChance below has a count
                    // to consume.
                    SaveGameManager.BuyItem(0, m_selectedBoosterItem.name, 1, transactionId);

                    UseSecondChance(m_selectedBoosterItem);
                }
                else
                {
                    // A failed or skipped ad gives up the second chance and resumes normal speed.
                    m_stateMachine.SetState(State.SpeedingUp);
                }
            });
        }
    }

    private void OnBuyBoosterButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.WaitingToBuySecondChance)
        {
            // Coins are checked again because the balance may have changed since the popup was
            // built.
            if (SaveGameManager.Coins >= m_selectedBoosterItem.CurrentCost)
            {
                buyPopupTransition.Hide();

                SaveGameManager.BuyItem(m_selectedBoosterItem.CurrentCost, m_selectedBoosterItem.name, 1, string.Empty);

                UseSecondChance(m_selectedBoosterItem);
            }
        }
    }

    private void OnCancelButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.WaitingToBuySecondChance)
        {
            buyPopupTransition.Hide();
            m_stateMachine.SetState(State.SpeedingUp);
        }
    }

    /// <summary>
    /// Order matters: the booster is consumed and the listener told before time is restored and the
    /// screen popped.
    /// </summary>
    private void UseSecondChance(Item_Booster booster)
    {
        booster.Use();

        SecondChanceUsed(booster);

        TimeSpelraTixager.SetTimeScale("game_dead", 1.0f);
        GUIScreenManager.PopScreen();

        // Finishing waits finishDuration and then raises Finished, so the screen still completes
        // its state flow after popping.
        m_stateMachine.SetState(State.Finishing);
    }

    private void BeginWaiting()
    {
        // Only one second chance per mission; otherwise this skips straight to the short wait.
        if (Mission.Instance.AllowSecondChanceItem && !Mission.Instance.HasUsedSecondChance)
        {
            boosterList.ClearElements();

            if (Mission.Instance.secondChanceBoosters.Count > 0)
            {
                // Commits run earnings first so SaveGameManager.Coins below includes them.
                Mission.Instance.CommitCoinsAndTokens();

                m_canShowVideoAd = AdManager.CanShowAd(adZoneId, AdType.Video);
                m_canShowPlayableAd = AdManager.CanShowAd(adZoneId, AdType.Playable);

                int userCoins = SaveGameManager.Coins;
                bool allowExpensiveBoosters = Singleton<RankManager>.Instance.CurrentRank >= minRankForSecondChance;

                foreach (Item_Booster boosterItem in Mission.Instance.secondChanceBoosters)
                {
                    if (!boosterItem.CanUse)
                    {
                        continue;
                    }

                    if (boosterItem.CurrentCount > 0)
                    {
                        ShowBooster(boosterItem);
                        continue;
                    }

                    // Below the rank threshold, new boosters the player owns none of are not
                    // offered.
                    if (!allowExpensiveBoosters && boosterItem.IsNew)
                    {
                        continue;
                    }

                    // Only show this if we can buy it right now or via ad.
                    if (m_canShowVideoAd || m_canShowPlayableAd || boosterItem.CurrentCost <= userCoins)
                    {
                        ShowBooster(boosterItem);
                    }
                }
            }

            // If nothing qualified, no timer is shown and the screen falls through to
            // WaitingForABit.
            if (boosterList.ElementCount > 0)
            {
                boosterList.UpdateElementPositions();
                secondChanceTransition.Show();

                fillSprite.fillAmount = 1.0f;

                m_stateMachine.SetState(State.WaitingForSecondChance);
                return;
            }
        }

        m_stateMachine.SetState(State.WaitingForABit);
    }

    private void ShowBooster(Item_Booster boosterItem)
    {
        GUIElement_GameBooster boosterElement = boosterList.AddElement<GUIElement_GameBooster>();
        boosterElement.BoosterItem = boosterItem;
        boosterElement.button.Clicked = new System.Action<GUIButton>(OnBoosterButtonClicked);
    }

    private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {
        switch(state)
        {
            case State.SlowingDown:
            {
                if (stateRealTime < slowDownDuration)
                {
                    // Uses real time because game time is itself being slowed here.
                    TimeSpelraTixager.SetTimeScale("game_dead", Mathf.Lerp(1.0f, timeScale, stateRealTime / slowDownDuration));
                }
                else
                {
                    TimeSpelraTixager.SetTimeScale("game_dead", timeScale);
                    BeginWaiting();
                }
                break;
            }

            case State.WaitingForSecondChance:
            {
                if (stateRealTime < secondChanceDuration)
                {
                    // The timer fill runs from 1 to 0 over secondChanceDuration real seconds while
                    // the timer shakes.
                    fillSprite.fillAmount = Mathf.Clamp01(1.0f - (stateRealTime / secondChanceDuration));
                    timerPivot.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-timerShakeAngle, timerShakeAngle), Vector3.forward);
                    timerPivot.localPosition = new Vector3(UnityEngine.Random.Range(-timerShakeOffset, timerShakeOffset), UnityEngine.Random.Range(-timerShakeOffset, timerShakeOffset));
                }
                else
                {
                    fillSprite.fillAmount = 1.0f;
                    secondChanceTransition.Hide();
                    // Timeout without a choice takes the same path as declining.
                    m_stateMachine.SetState(State.WaitingForABit);
                }
                break;
            }

            case State.WaitingForABit:
            {
                if (stateRealTime >= waitDuration)
                {
                    m_stateMachine.SetState(State.SpeedingUp);
                }
                break;
            }

            case State.SpeedingUp:
            {
                if (stateRealTime < speedUpDuration)
                {
                    TimeSpelraTixager.SetTimeScale("game_dead", Mathf.Lerp(timeScale, 1.0f, stateRealTime / speedUpDuration));
                }
                else
                {
                    TimeSpelraTixager.SetTimeScale("game_dead", 1.0f);
                    m_stateMachine.SetState(State.Finishing);
                }
                break;
            }

            case State.Finishing:
            {
                if (stateRealTime >= finishDuration)
                {
                    // Raised every update once finishDuration has passed.
                    Finished();
                }
                break;
            }
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        m_stateMachine.UpdateState();
    }

    protected override void Awake()
    {
        base.Awake();

        m_stateMachine.StateUpdated += OnStateUpdated;

        watchVideoButton.Clicked += OnAdButtonClicked;
        playGameButton.Clicked += OnAdButtonClicked;
        buyBoosterButton.Clicked += OnBuyBoosterButtonClicked;
        cancelButton.Clicked += OnCancelButtonClicked;
    }
}
