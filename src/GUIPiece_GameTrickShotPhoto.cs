using UnityEngine;

/// <summary>
/// Trick-shot screenshot that flies in, holds if small, then spins away and hides the piece.
/// </summary>
public class GUIPiece_GameTrickShotPhoto : GUIPiece
{	
#region Inspector
    public GameObject photoPivot;
    public HoverRotate photoHover;
    public UITexture photo;
    public Transform photoShowNodeSmall;
    public Transform photoShowNodeLarge;
    public Transform photoHideNode;
    public FloatRange photoSpinSpeed;
    public Sound photoHideSound;
    public float photoShowTransitionDuration = 0.5f;
    public float photoShowHoldDurationSmall = 1f;
    public float photoHideTransitionDuration = 0.5f;
    public float photoShowScaleSmall = 0.35f;
    public float photoShowScaleLarge = 0.8f;
    public float photoHideScale = 0.1f;
#endregion

#region Other
    private int m_screenshotId = -1;
    private bool m_isLargePhoto;
    private bool m_isHidingPhoto;
    private float m_spinStartTime;
    private float m_spinSpeed;
#endregion

#region API
    /// <summary>
    /// Any earlier photo is unloaded before the new one loads, so only one screenshot is held at a
    /// time.
    /// </summary>
    public void ShowPhoto(int screenshotId, bool isLargePhoto)
    {
        this.UnloadPhoto();
        this.Show();
        m_isLargePhoto = isLargePhoto;
        m_isHidingPhoto = false;
        m_screenshotId = screenshotId;
        Singleton<ScreenshotManager>.Instance.LoadImage(photo, m_screenshotId);
        photoHover.enabled = false;
        photoHover.transform.localPosition = Vector3.zero;
        photoHover.transform.localRotation = Quaternion.identity;
        photoPivot.transform.localPosition = Vector3.zero;
        photoPivot.transform.localRotation = Quaternion.identity;
        photoPivot.transform.localScale = Vector3.one;
        Go.killAllTweensWithTarget(photoPivot.transform);
        Go.to(photoPivot.transform, photoShowTransitionDuration, new GoTweenConfig().
            position(isLargePhoto ? photoShowNodeLarge.position : photoShowNodeSmall.position).
            scale(isLargePhoto ? photoShowScaleLarge : photoShowScaleSmall).
            setEaseType(GoEaseType.QuadOut).
            onComplete(OnShowTransitionComplete));
    }

    private void OnShowTransitionComplete(AbstractGoTween tween)
    {
        photoHover.enabled = true;
        // Large photos stay until HidePhoto is called; small ones hide after the hold time.
        if (!m_isLargePhoto)
        {
            // A tween with no properties used only as a timer for the hold.
            Go.to(photoPivot.transform, photoShowHoldDurationSmall, new GoTweenConfig().
                onComplete(OnShowHoldComplete));
        }
    }

    private void OnShowHoldComplete(AbstractGoTween tween)
    {
        this.HidePhoto();
    }

    public void HidePhoto()
    {
        // Guards against repeat calls restarting the spin and hide tween.
        if (m_isHidingPhoto)
        {
            return;
        }
        m_isHidingPhoto = true;
        m_spinStartTime = Time.realtimeSinceStartup;
        m_spinSpeed = photoSpinSpeed.GetRandomValue();
        // Picks a random spin direction, 50/50.
        if (Random.Range(0, 2) == 1)
        {
            m_spinSpeed = -m_spinSpeed;
        }
        SoundManager.Instance.PlaySound(photoHideSound, SoundGroup.UI);
        Go.to(photoPivot.transform, photoHideTransitionDuration, new GoTweenConfig().
            position(photoHideNode.position).
            scale(photoHideScale).
            setEaseType(GoEaseType.QuadIn).
            onComplete(OnHidePhotoComplete));
    }

    private void OnHidePhotoComplete(AbstractGoTween tween)
    {
        this.Hide();
    }

    private void UnloadPhoto()
    {
        if (m_screenshotId != -1)
        {
            Singleton<ScreenshotManager>.Instance.UnloadImage(photo, m_screenshotId);
            m_screenshotId = -1;
        }
    }
    #endregion

    protected override void OnHiding()
    {
        this.UnloadPhoto();
    }

    protected override void OnUpdate()
    {
        if (m_isHidingPhoto)
        {
            // Uses real time so the spin ignores time scale, e.g. while paused.
            photoPivot.transform.localRotation = Quaternion.Euler(
                0, 0, m_spinSpeed * (Time.realtimeSinceStartup - m_spinStartTime));
        }
    }
}
