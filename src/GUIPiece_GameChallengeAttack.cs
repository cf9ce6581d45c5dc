/*
 * Drives the HUD for one timed challenge: SetChallenge resets the display and shows an attention
 * highlight for a set time, UpdateTimer is fed a remaining-time ratio, and ShowChallengePoints
 * pops a score label. When the ratio reaches zero the timer switches to its fail sprite and a
 * strikeout grows once to full width. While showing, a pause overlay follows whether the pause
 * screen is open.
 */
using UnityEngine;

public class GUIPiece_GameChallengeAttack : GUIPiece
{
	#region UI Variables (Inspector)

	public GUIElement_GameChallenge challengeElement;
	public GUITransition challengeTransition;
	public GUITransition attentionTransition;
	public GUITransition pauseTransition;

	[Header("Timer")]
	public UISprite timerSprite;
	public UISprite timerFailSprite;

	[Header("Fail")]
	public UISprite failStrikeoutSprite;

	[Header("Score")]
	public UILabel scoreLabel;

	[Header("Sounds")]
	public Sound tickingSound;
	public Sound completedSound;
	public Sound timeoutSound;
	public Sound failedSound;

	public float attentionShowDuration = 3.0f;
	public float tickingSoundDelay = 2.5f;
	public int failStrikeoutWidth = 1200;
	public float failStrikeoutDuration = 0.25f;

	#endregion

	public void SetChallenge(Challenge challenge)
	{
		challengeElement.Challenge = challenge;

		challengeTransition.Show();

		scoreLabel.enabled = false;

		timerSprite.fillAmount = 1f;
		timerFailSprite.enabled = false;

		failStrikeoutSprite.gameObject.SetActive(false);

		attentionTransition.Show();

		// Cancelling first makes a new challenge restart the attention countdown instead of being
		// cut short by an earlier pending HideAttention.
		CancelInvoke("HideAttention");
		Invoke("HideAttention", attentionShowDuration);
	}

	public void ShowChallengePoints(int points)
	{
		// N0 adds group separators and drops decimals, e.g. 1500 becomes +1,500 under an English
		// culture.
		scoreLabel.text = string.Format("+{0:N0}", points);
		scoreLabel.enabled = true;

		// Resetting scale and killing tweens lets repeated awards restart the punch from normal
		// size instead of compounding it.
		scoreLabel.transform.localScale = Vector3.one;

		Go.killAllTweensWithTarget(scoreLabel.transform);

		Go.to(scoreLabel.transform, 0.5f, new GoTweenConfig()
			.setEaseType(GoEaseType.Punch)
			.scale(1.25f)
		);
	}

	public void HideChallenge()
	{
		challengeTransition.Hide();
	}

	public void HideAttention()
	{
		// Cancels any pending invoke so a direct call isn't followed by a second hide later.
		CancelInvoke("HideAttention");

		attentionTransition.Hide();
	}

	public void UpdateTimer(float ratio)
	{
		// "running" state
		if(ratio > 0f)
		{
			timerSprite.fillAmount = ratio;

			timerFailSprite.enabled = false;
			timerSprite.enabled = true;
		}
		// "time out" state
		else
		{
			timerFailSprite.enabled = true;
			timerSprite.enabled = false;

			// show the strikeout if it's not showing yet
			if(!failStrikeoutSprite.gameObject.activeSelf)
			{
				failStrikeoutSprite.gameObject.SetActive(true);

				failStrikeoutSprite.width = failStrikeoutSprite.minWidth;

				Go.killAllTweensWithTarget(failStrikeoutSprite);

				Go.to(failStrikeoutSprite, failStrikeoutDuration, new GoTweenConfig()
					.intProp("width", failStrikeoutWidth)
				);
			}
		}
	}

	protected override void OnHiding()
	{
		base.OnHiding();

		challengeTransition.Hide();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		pauseTransition.SetVisible(GUIScreen.Get<GUIScreen_GamePause>().IsOpen);
	}
}
