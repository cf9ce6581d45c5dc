using UnityEngine;

public class GUIPiece_GameTimer : GUIPiece 
{
    public UILabel timerText;
    public GUITransition notificationTransition;

    /// <summary>
    /// Rounding up means 0.2 s left shows as 1, not 0.
    /// </summary>
    public void SetTime(float time, bool roundUpToSeconds = false)
    {
        if (roundUpToSeconds)
        {
            timerText.text = Mathf.CeilToInt(time).ToString();
        }
        else
        {
            timerText.text = time.ToString("0.00");
        }
    }

    protected override void OnUpdate()
    {
        notificationTransition.SetVisible(GUIPiece.Get<GUIPiece_GameNotification>().IsShowingTargetScore);
    }
}
