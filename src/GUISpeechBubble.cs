using UnityEngine;

/// <summary>
/// A speech bubble beside a player's row: shows a translated line for a while, then hides.
/// </summary>
public class GUISpeechBubble : MonoBehaviour
{
	public UILabel label;
	public GUITransition transition;
	public float showDuration = 3f;

	private float m_hideTimer;

	/// <summary>
	/// Shows the translation of the speech term, with its parameter, and restarts the timer.
	/// </summary>
	public void ShowSpeech(string text, string param)
	{
		GUIUtils.SetTerm(label, text, param);
		transition.Show();
		m_hideTimer = showDuration;
	}

	public void HideSpeech(bool animate)
	{
		m_hideTimer = 0f;
		if (animate)
		{
			transition.Hide();
		}
		else
		{
			transition.SnapHide();
		}
	}

	private void Update()
	{
		if (m_hideTimer > 0f)
		{
			m_hideTimer -= Time.unscaledDeltaTime;
			if (m_hideTimer <= 0f)
			{
				HideSpeech(true);
			}
		}
	}
}
