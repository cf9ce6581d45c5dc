using UnityEngine;

public class GUIScreen_TitleLoad : GUIScreen
{
    /// <summary>
    /// Save property that stores the star total the credits were last shown for.
    /// </summary>
    public const string CreditsShownForStarsKey = "credits_shown_for_stars";

    private bool m_loadMissionAfterFadeIn = false;
    private bool m_shouldAutomaticallyOpenHub = false;
    private float m_transitionTimer = 0f;

    public float tutorialShowDelay = 3f;
    public float autoShowHubDelay = 1f;

    public bool ShouldOpenOnRestart()
    {
        return InternalShouldOpenOnRestart();
    }

    public void ShowAndTranisitionToHub()
    {
        GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
        m_shouldAutomaticallyOpenHub = true;
    }

    // GUIScreen
    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        currentTarget.pos = Mission.Instance.StartPos;
        currentTarget.ApplySettings(Get<GUIScreen_Title>().cameraTargetSettings);
        return true;
    }


    // GUIScreen
    public override void OnOpening()
    {
        base.OnOpening();

        if (NetClient.Instance.IsConnected && NetClient.Instance.ClientBlackboard.IsInGame)
        {
            GUIPiece_GameNetPoints.Get<GUIPiece_GameNetPoints>().Show();

            Title.Hide();
        }
        else
        {
            Title.Show(true);
        }

        if (PlayerPrefs.GetInt("has_shown_intro") != 0)
            GUIScreen.Get<GUIScreen_Tutorials>().HasShownIntro = true;
        
        // Resets per opening; ShowAndTranisitionToHub sets the hub flag only after SetScreen, so
        // that ordering keeps the flag from being cleared here.
        m_transitionTimer = 0f;
        m_loadMissionAfterFadeIn = false;
        m_shouldAutomaticallyOpenHub = false;

        // Preload the gift ad for later.
        GiftManager.Instance.CacheGiftAd(GUIScreen.Get<GUIScreen_Title>().adZoneId);
    }


    // GUIScreen
    public override void OnClosing()
    {
        base.OnClosing();
    }


    // GUIScreen
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (GameManager.ApplicationHasFocus == false)
            return;

        // Waits out screen transitions, ads, the gift popup and a missing location, so no next
        // screen is picked over them.
        if (IsTransitioning || !Location.Instance || AdManager.IsShowingAd || GUIPiece.Get<GUIPiece_Gift>().IsShowing)
            return;

        UpdateTransitionToNextScreen();
    }

    private bool InternalShouldOpenOnRestart()
    {
        return true;
    }

    private void UpdateTransitionToNextScreen()
    {
        TutorialManager.Instance.UpdateSkippedPageSets();

        // Auto-start missions win over every other check below. When the hub background is up, it
        // is snapped away and a fade-in starts once; the mission begins only after that fade
        // finishes, or at once if no fade was needed.
        if (Mission.Instance.StartAutomatically)
        {
            if (m_loadMissionAfterFadeIn == false && GUIPiece.Get<GUIPiece_HubScreenBackground>().IsShowing)
            {
                m_loadMissionAfterFadeIn = true;
                GUIPiece.Get<GUIPiece_HubScreenBackground>().SnapHide();
                ScreenTransitionManager.Instance.FadeIn();
            }

            if (m_loadMissionAfterFadeIn == false || ScreenTransitionManager.Instance.IsRunning == false)
            {
                Mission.Instance.Begin();
            }
        }
        else if (NotificationManager.CanOpenDeepLink())
        {
            NotificationManager.OpenNextDeepLink();
        }
        else if (GUIScreen.Get<GUIScreen_HubGift>().HasPendingRewards())
        {
            GUIScreen.Get<GUIScreen_HubGift>().ShowPendingRewards();
        }
        else if (GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow)
        {
            GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
        }
        else if (GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow)
        {
            GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
            return;
        }
        else if (GUIScreen.Get<GUIScreen_Tutorials>().HasNewTutorials)
        {
            // The timer only builds up while new tutorials are pending and this branch is reached,
            // so the tutorials screen opens after tutorialShowDelay seconds of continuous idle
            // time here.
            m_transitionTimer += Time.deltaTime;
            if (m_transitionTimer > tutorialShowDelay)
            {
                GUIScreenManager.PushScreen<GUIScreen_Tutorials>();
            }
        }
        else if (GUIScreen_Rank.CanSkipScreen() == false)
        {
            GUIScreen_Rank.Show();
        }
        else if (GUIScreen.Get<GUIScreen_Promo>().ShouldShow)
        {
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_Promo>(), "shop", false, false);
        }
        else if (GUIScreen.Get<GUIScreen_Rating>().ShouldShow)
        {
            GUIScreenManager.SetScreens(GUIScreen.Get<GUIScreen_Rating>(), GUIScreen.Get<GUIScreen_Title>());
        }
        else if (ChallengeManager.Instance.HasAllStars && (SaveGameManager.GetProperty(CreditsShownForStarsKey) < ChallengeManager.Instance.TotalMaxStars))
        {
            // Recording TotalMaxStars means the credits play once per star total; if more
            // challenges raise the maximum later, collecting all stars again plays them again.
            SaveGameManager.SetProperty(CreditsShownForStarsKey, ChallengeManager.Instance.TotalMaxStars);
            MissionManager.Instance.StartTemporaryMission(MissionManager.Instance.creditsMission);
        }
        else if (m_shouldAutomaticallyOpenHub && GUIScreen.Get<GUIScreen_Title>().enableWorldHub)
        {
            // Only reached when ShowAndTranisitionToHub set the flag after opening this screen;
            // the delay counts from when the screen opened, not from when the flag was set.
            if (TimeSinceOpen >= autoShowHubDelay)
                GUIScreen.Get<GUIScreen_Hub>().TransitionFromTitle(null, string.Empty);
        }
        else
        {
            SaveGameManager.Synchronise(false);
            GUIScreenManager.SetScreen<GUIScreen_Title>();
        }

        // Runs after every branch except the save conflict one, which returns early so no fade-in
        // starts while its screen is pushed.
        ScreenTransitionManager.Instance.FadeIn();
    }

};
