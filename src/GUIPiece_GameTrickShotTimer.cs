using UnityEngine;

public class GUIPiece_GameTrickShotTimer : GUIPiece
{	
#region Inspector
    public UISprite timerFillSprite;
    public float maxAlpha = 0.25f;
    public Transform followPlayerPivot;
    public GoEaseType alphaEaseType = GoEaseType.QuadOut;
    public Transform scaleNode;
    public UIWidget alphaWidget;
    public float startScale = 2f;
    public GoEaseType scaleEaseType = GoEaseType.QuadOut;
    public UIWidget effectWidget;
    public Sound[] showSounds;
    public float showSoundDelay = 0.5f;
    public GameObject uiPickupEffect;
#endregion

    protected override void OnShowing()
    {
        base.OnShowing();
        scaleNode.localScale = Vector3.one * startScale;
        alphaWidget.alpha = 0f;
        if (uiPickupEffect)
        {
            GUIUtils.Instantiate(uiPickupEffect, effectWidget, true, true);
        }
        Invoke("PlayShowSound", showSoundDelay);
    }

    protected override void OnHiding()
    {
        base.OnHiding();
        CancelInvoke("PlayShowSound");
    }

    private void PlayShowSound()
    {
        SoundManager.Instance.PlayRandomSound(showSounds, SoundGroup.UI);
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Fraction of the offering window used up; the fill drains as it grows.
        float completion = TrickShotManager.Instance.OfferingTimer / TrickShotManager.Instance.offeringDuration;
        timerFillSprite.fillAmount = 1f - completion;
        scaleNode.localScale = Vector3.one * Mathf.Lerp(
            startScale, 1f, GoTweenUtils.easeFunctionForType(scaleEaseType)(completion, 0f, 1f, 1f));
        // Uses the scale ease curve, not alphaEaseType, so alpha and scale move together.
        alphaWidget.alpha = GoTweenUtils.easeFunctionForType(scaleEaseType)(completion, 0f, 1f, 1f);
    }

    /// <summary>
    /// Runs in LateUpdate so it follows the player after movement for the frame.
    /// </summary>
    protected void LateUpdate()
    {
        if (Player.Instance)
        {
            followPlayerPivot.localPosition = GUIUtils.WorldToLocalPosition(Player.Instance.transform.position, this.transform);
        }
    }
}
