using UnityEngine;

/// <summary>
/// Pause and photo buttons; their state is refreshed every update rather than on events.
/// </summary>
public class GUIPiece_GamePauseToggle : GUIPiece
{
    public GUIButton pauseButton;
    public GameObject pauseButtonActiveObject;
    public GUITransition photoButtonTransition;
    public GUIButton photoButton;

    private void UpdateState()
    {
        bool isGameMenuOpen = GUIScreen.Get<GUIScreen_GamePause>().IsOpen;
        pauseButtonActiveObject.SetActive(isGameMenuOpen);

        // The photo button is hidden while the pause menu is open, when photos are not allowed, or
        // under controller input.
        bool isVisible = !isGameMenuOpen && Mission.Instance.AllowPhotos && UICamera.currentScheme != UICamera.ControlScheme.Controller;
        photoButtonTransition.SetVisible(isVisible, false);
    }

    private void OnButtonClick(GUIButton button)
    {
        if (button == pauseButton)
        {
            if (Mission.Instance.IsPaused)
            {
                Mission.Instance.Resume();
            }
            else
            {
                Mission.Instance.Pause();
            }
        }
        else if (button == photoButton)
        {
            TrickShotManager.Instance.TakePauseTrickShot();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Both buttons share one handler, which tells them apart by reference.
        pauseButton.Clicked += OnButtonClick;
        photoButton.Clicked += OnButtonClick;
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        UpdateState();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        UpdateState();
    }
}
