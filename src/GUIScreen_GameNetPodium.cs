using System.Linq;
using UnityEngine;

public class GUIScreen_GameNetPodium : GUIScreen
{
    public UIWidget background;
    public GUIElementList playerPlacementList;
    public GUIButton homeButton;

    public System.Action FinishedShowingPodium;

    [Header("Camera")]
    public CameraTargetSettings cameraTargetSettings;
    public GoEaseType cameraEaseType = GoEaseType.QuintOut;
    public float cameraEaseDuration = 2.0f;
    public float cameraFollowThreatDelay = 3.0f;
    public float threatCameraVerticalOffset = 5.0f;
    public float cullPlayerOffScreenThreshold = 10.0f;

    public int backgroundPadding = 90;

    private Vector3 m_filteredThreatTargetPos;
    private Vector3 m_previousCameraTarget;
    private bool m_isFollowingThreat;

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        // The camera follows the player until the follow delay passes, then the smoothed threat,
        // and otherwise holds the last target.
        Vector3 threatPos = currentTarget.pos;

        if (Player.Instance && !m_isFollowingThreat)
        {
            threatPos = Player.Instance.transform.position;
            m_previousCameraTarget = threatPos;
        }
        else if (Threat.Instance)
        {
            float smoothing = 5.0f;
            Vector3 targetPos = GetThreatTargetPos();
            // Exponential smoothing at rate 5 per second; at 60 fps each frame moves about 8%
            // toward the target.
            m_filteredThreatTargetPos = Vector3.Lerp(m_filteredThreatTargetPos, targetPos, smoothing * deltaTime);
            threatPos = m_filteredThreatTargetPos;
            m_previousCameraTarget = threatPos;
        }
        else
        {
            threatPos = m_previousCameraTarget;
        }

        // Depth is zeroed so only the x and y position drive the camera.
        threatPos.z = 0.0f;

        currentTarget.Copy(initialTarget);
        currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
        currentTarget.pos = MathUtils.Ease(initialTarget.pos, threatPos, cameraEaseType, elapsedTime, cameraEaseDuration);

        return true;
    }

    public override bool UseCameraShake()
    {
        return false;
    }

    public override void OnOpening()
    {
        base.OnOpening();
        m_isFollowingThreat = false;

        playerPlacementList.ClearElements();
        foreach (BlackboardPlayer player in Singleton<NetClient>.Instance.ClientBlackboard.Players)
        {
            // Don't show disconnected players
            if (player.connectionState != BlackboardPlayer.ConnectionState.Connected)
            {
                continue;
            }

            GUIElement_GameNetPodiumPlacement playerPlacement = playerPlacementList.AddElement<GUIElement_GameNetPodiumPlacement>();
            playerPlacement.Setup(player);
        }

        // Players are listed in ascending placement order.
        playerPlacementList.SortElements<GUIElement_GameNetPodiumPlacement>(
            delegate(GUIElement_GameNetPodiumPlacement a, GUIElement_GameNetPodiumPlacement b)
            {
                return a.Placement.CompareTo(b.Placement);
            });

        playerPlacementList.UpdateElementPositions();

        // Background height grows by one spacing per listed player plus fixed padding.
        background.height = backgroundPadding + Mathf.RoundToInt(playerPlacementList.ElementCount * playerPlacementList.spacing);

        homeButton.Clicked += OnHomeClick;
    }

    public override void OnClosing()
    {
        base.OnClosing();

        homeButton.Clicked -= OnHomeClick;
    }

    private void OnHomeClick(GUIButton button)
    {
        FinishedShowingPodium();
    }

    private Vector3 GetThreatTargetPos()
    {
        Vector3 threatPos = Threat.Instance.GetCameraTarget();
        threatPos.y += threatCameraVerticalOffset;

        return threatPos;
    }

    public override void OnUpdate()
    {
        // Remove player from game world when they are no longer visible
        if (Player.Instance)
        {
            int cameraLeftEdge = MainCamera.Instance.GetCameraLeftPosX(0.0f);
            int cameraRightEdge = MainCamera.Instance.GetCameraRightPosX(0.0f);

            // The local player is removed once beyond the threshold outside either camera edge.
            if (Player.Instance.transform.position.x < cameraLeftEdge - cullPlayerOffScreenThreshold ||
                Player.Instance.transform.position.x > cameraRightEdge + cullPlayerOffScreenThreshold)
            {
                PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
            }
        }

        if (!m_isFollowingThreat && TimeSinceOpen >= cameraFollowThreatDelay)
        {
            if (Threat.Instance)
            {
                m_isFollowingThreat = true;
                // Filtering starts from the current threat target so the camera does not sweep in
                // from an old position.
                m_filteredThreatTargetPos = GetThreatTargetPos();
            }
        }
    }
}
