using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loading screen: eases the camera to the start, lets the player pick one starting booster, and
/// signals GameLoaded.
/// </summary>
public class GUIScreen_GameLoad : GUIScreen
{
    public CameraTargetSettings cameraTargetSettings;
    public GUITransition boosterListTransition;
    public GUIElementList boosterList;

    public System.Action GameLoaded;

    public GoEaseType cameraEaseType = GoEaseType.SineInOut;
    public float cameraEaseDuration = 0.5f;

    public GoEaseType threatCameraEaseType = GoEaseType.SineIn;

    private bool m_hasSelectedBooster = false;
    private bool m_hasLoaded = false;
    private float m_lastCameraElapsedTime;
    private float m_loadedCameraElapsedTime;

    private int loadFrameWaitCount = 5;

    public override bool AllowFlipCommentatorHorizontal { get { return true; } }

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        m_lastCameraElapsedTime = elapsedTime;

        Vector3 threatStartPos = Mission.Instance.StartPos;
        Vector3 playerStartPos = threatStartPos + (Vector3)Mission.Instance.initialCameraOffset;

        Vector3 threatPos;

        // Until loaded, and always in multiplayer, the camera stays at the player start;
        // afterwards it eases to the threat start over the mount's spawn delay.
        if (!m_hasLoaded || Mission.Instance.IsMultiplayer)
        {
            threatPos = playerStartPos;
        }
        else
        {
            StartingMount mount = Mission.Instance.GetCurrentStartingMount();

            // Time is measured from the moment loading completed, so the ease starts at zero then.
            threatPos = MathUtils.Ease(playerStartPos, threatStartPos, threatCameraEaseType,
                elapsedTime - m_loadedCameraElapsedTime, mount.playerSpawnDelay);
        }

        currentTarget.Copy(initialTarget);
        currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
        currentTarget.pos = MathUtils.Ease(initialTarget.pos, threatPos, cameraEaseType, elapsedTime, cameraEaseDuration);

        return true;
    }

    public override void OnOpening()
    {
        base.OnOpening();

        m_hasLoaded = false;

        boosterList.ClearElements();

        if (Mission.Instance.startingBoosters.Count > 0)
        {
            // Create the boosters that were selected
            foreach (Item_Booster boosterItem in Mission.Instance.startingBoosters)
            {
                // Only usable boosters the player owns are offered at the start.
                if (!boosterItem.CanUse || boosterItem.CurrentCount <= 0)
                {
                    continue;
                }

                GUIElement_GameBooster boosterElement = boosterList.AddElement<GUIElement_GameBooster>();
                boosterElement.BoosterItem = boosterItem;
                boosterElement.button.Clicked = new System.Action<GUIButton>(OnBoosterButtonClicked);
            }
        }

        if (boosterList.ElementCount > 0)
        {
            m_hasSelectedBooster = false;
            boosterList.UpdateElementPositions();
            boosterListTransition.Show();
        }

        GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();
    }

    public override void OnClosing()
    {
        base.OnClosing();

        // Stops a pending load callback so GameLoaded is not raised after the screen closes.
        StopCoroutine("RunGameLoadedCallback");
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!IsTransitioning)
        {
            if (Location.Instance && !m_hasLoaded)
            {
                // m_hasLoaded ensures the coroutine starts only once per opening.
                StartCoroutine("RunGameLoadedCallback");
                m_hasLoaded = true;
                m_loadedCameraElapsedTime = m_lastCameraElapsedTime;
            }
        }
    }

    System.Collections.IEnumerator RunGameLoadedCallback()
    {
        // Waits a few frames after the location exists before fading in.
        for (int i = 0; i < loadFrameWaitCount; i++)
        {
            yield return null;
        }

        Singleton<ScreenTransitionManager>.Instance.FadeIn();
        GameLoaded();
    }

    private void OnBoosterButtonClicked(GUIButton button)
    {
        // Only the first pick counts; further clicks are ignored until the next opening.
        if (!m_hasSelectedBooster)
        {
            GUIElement_GameBooster selectedBooster = boosterList.FindElement<GUIElement_GameBooster>(
                    delegate (GUIElement_GameBooster e)
                    {
                        return e.button == button;
                    });

            Mission.Instance.SelectStartingBooster(selectedBooster.BoosterItem);

            boosterListTransition.Hide();
            m_hasSelectedBooster = true;
        }
    }
}
