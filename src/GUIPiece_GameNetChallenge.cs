/*
 * Drives the multiplayer challenge panel. It lays out the description beside either a row of count
 * boxes or a progress bar, then mirrors progress and the local player's status from the network
 * blackboard every frame. UpdateChallenge moves a small state machine between Active, NearTimeout,
 * Success and Fail, and the state entry handler only plays the matching sound. ShowChallenge swaps
 * challenges with a shrink-and-grow tween, and Flash pulses an overlay a set number of times with
 * a sound on each pulse.
 */
using UnityEngine;

public class GUIPiece_GameNetChallenge : GUIPiece
{
	// Child widgets.
	public GUITransition attentionTransition;
	public GUITransition pauseTransition;
	public UIWidget window;
	public Transform pivot;
	
	[Header("Flash")]
	public UIWidget flashWidget;
	public Sound flashSound;

	[Header("Description")]
	public UILabel descriptionText;
	public GUILabelTheme normalDescriptionTextTheme;
	public GUILabelTheme completeDescriptionTextTheme;
	public GUILabelTheme failDescriptionTextTheme;
	
	[Header("Timer")]
	public UISprite timerSprite;
	public UISprite timerFailSprite;

	[Header("Challenge Progress")]
	public UISprite barWindow;
	public UISprite barCurrentFillSprite;
	public UISprite barBestFillSprite;

	public GUIElementList countToggleList;
	public UISprite failStrikeoutSprite;

	[Header("Sounds")]
	public Sound tickingSound;
	public Sound completedSound;
	public Sound timeoutSound;
	public Sound failedSound;

	// Config.
	public float shrinkDuration = 0.25f;
	public float growDuration = 0.25f;
	public float flashDuration = 0.5f;
	public int flashCount = 3;
	public float descTextWindowLeftOffset = 96.0f;
	public float descTextWindowRightOffset = 16.0f;
	public float descTextValueOffset = 16.0f;

	public float descTextHeightBase = 90.0f;
	public float descTextHeightSubtract = 50.0f;
	public float descTextHeightScale = 0.4f;
	public float descTextHeightMinimum = 180.0f;

	public float tickingSoundDelay = 2.5f;
	
	public int failStrikeoutWidth = 600;
	public float failStrikeoutDuration = 0.25f;

	// State.
	public enum State
	{
		Active,
		NearTimeout,
		Success,
		Fail
	}
	/// <summary>
	/// Its states are set from UpdateChallenge and from setup; OnStateEntered turns them into
	/// sounds.
	/// </summary>
	SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();

	// Members.
	Challenge m_challenge;
	/// <summary>
	/// The count last drawn into the boxes, used to skip redraws when it has not changed.
	/// </summary>
	int m_lastCount;

	// Methods.
	public void ShowChallenge(Challenge challenge)
	{
		// The same challenge just shows again, keeping its current layout and progress.
		if (m_challenge == challenge)
		{
			Show();
		}
		else if (!IsShowing)
		{
			SetupChallenge(challenge);
			Show();
		}
		else
		{
			// Clearing the challenge stops OnUpdate from refreshing during the shrink; the new
			// layout is built while the pivot is at zero scale, then grown back.
			m_challenge = null;
			Go.to(pivot, shrinkDuration, new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.BackIn).onComplete((t) =>
				{
					SetupChallenge(challenge);
					Go.to(pivot, growDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackOut));
				}));
		}
	}

	public void ShowPauseTransition()
	{
		pauseTransition.Show();
	}

	public void HidePauseTransition()
	{
		pauseTransition.Hide();
	}

	public void ShowAttention()
	{
		attentionTransition.Show();
	}

	public void HideAttention()
	{
		attentionTransition.Hide();
	}

	public float CalculateFlashAudioDuration(float speedScale)
	{
		// For example, 0.5 * 3 / 1 = 1.5 s, or 0.75 s at a speedScale of 2.
		return flashDuration * flashCount / speedScale;
	}

	public void Flash(float speedScale)
	{
		CancelFlash();

		// Each iteration is half a flash (fade in or fade out), so flashCount * 2 ping-pong
		// iterations give flashCount flashes in total, matching CalculateFlashAudioDuration.
		Go.to(flashWidget, flashDuration * 0.5f / speedScale, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(GoEaseType.Linear).setIterations(flashCount * 2, GoLoopType.PingPong).onIterationStart(OnFlashIterationStart));
	}

	void OnFlashIterationStart(AbstractGoTween t)
	{
		// Even-numbered iterations are the fade-ins, so the sound plays once per flash.
		if (t.completedIterations % 2 == 0)
		{
			SoundManager.Instance.PlaySound(flashSound, SoundGroup.UI);
		}
	}

	protected override void OnShowing()
	{
		CancelFlash();
		m_state.SetState(State.Active);
	}
	
	protected override void OnHiding()
	{
		CancelFlash();
		Go.killAllTweensWithTarget(pivot);
		// Restores the scale in case the piece was hidden in the middle of a challenge swap tween.
		pivot.localScale = Vector3.one;
		HideAttention();
	}
	
	void CancelFlash()
	{
		Go.killAllTweensWithTarget(flashWidget);
		flashWidget.alpha = 0.0f;
	}

	void SetupChallenge(Challenge challenge)
	{
		m_challenge = challenge;
		m_state.SetState(State.Active);

		// Setup description position.
		float left = window.transform.localPosition.x + window.drawingDimensions.x + descTextWindowLeftOffset;
		float right = window.transform.localPosition.x + window.drawingDimensions.z - descTextWindowRightOffset;

		bool useBar = false;
		bool useCount = false;

		if (m_challenge is Challenge_Count)
		{
			Challenge_Count countChallenge = m_challenge as Challenge_Count;
			// Count challenges with a requirement of 1 show neither the boxes nor the bar.
			if (countChallenge.countRequirements.count > 1)
			{
				useCount = true;

				// Setup count boxes.
				countToggleList.ClearElements();
				for (int index = 0; index < countChallenge.countRequirements.count; index++)
				{
					var element = countToggleList.AddElement<GUIElement_CommonToggleSprite>();
					element.SetToggled(false, false);
				}
				countToggleList.UpdateElementPositions();

				// The right edge is set from the box row: the list origin plus elementOffset.x
				// times (ElementCount - 0.5), minus descTextValueOffset. With 3 boxes the factor
				// is 2.5.
				right = countToggleList.transform.localPosition.x + countToggleList.elementOffset.x * (countToggleList.ElementCount - 0.5f) - descTextValueOffset;

			}
		}
		else
		{
			useBar = true;
			// The text ends descTextValueOffset before the bar window's left edge.
			right = barWindow.transform.localPosition.x + barWindow.drawingDimensions.x - descTextValueOffset;
		}

		var position = descriptionText.transform.localPosition;
		// Centres the label between the edges and fits its width. For example, left -200 and right
		// 100 give x -50 and width 300.
		position.x = (right + left) * 0.5f;
		descriptionText.transform.localPosition = position;
		descriptionText.width = Mathf.RoundToInt(right - left);

		// Setup description text
		descriptionText.text = m_challenge.Description;
		// Text and theme are set before the window height is computed from printedSize. For
		// example, a printed height of 300 gives 90 + 0.4 * (300 - 50) = 190, which is above the
		// 180 minimum.
		descriptionText.ApplyTheme(normalDescriptionTextTheme);

		// Expand window height according to how long text is.
		window.height = Mathf.RoundToInt(Mathf.Max(descTextHeightMinimum, descTextHeightBase + descTextHeightScale * (descriptionText.printedSize.y - descTextHeightSubtract)));

		barWindow.gameObject.SetActive(useBar);
		countToggleList.gameObject.SetActive(useCount);
		timerSprite.gameObject.SetActive(true);
		timerFailSprite.gameObject.SetActive(false);
		failStrikeoutSprite.gameObject.SetActive(false);

		if (useCount)
		{
			UpdateCount(0);
		}
	}

	void UpdateCount(int count)
	{
		for (int index = 0; index < countToggleList.ElementCount; index++)
		{
			// Boxes with an index below count are toggled on, so a count of 2 fills the first two
			// boxes.
			countToggleList.GetElementAt<GUIElement_CommonToggleSprite>(index).SetToggled(index < count, true);
		}
		m_lastCount = count;
	}
	
	void UpdateChallenge()
	{
		if (m_challenge is Challenge_Count)
		{
			var countChallenge = m_challenge as Challenge_Count;
			// Boxes are redrawn only when the count has changed.
			if (countChallenge.countRequirements.count > 1 && countChallenge.Count != m_lastCount)
			{
				UpdateCount(countChallenge.Count);
			}
		}
		else
		{
			barCurrentFillSprite.fillAmount = m_challenge.CompletionRatio;
			barBestFillSprite.fillAmount = m_challenge.BestCompletionRatio;
		}

		ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;

		switch (clientBlackboard.GetLocalPlayer().challengeStatus)
		{
			case BlackboardPlayer.ChallengeStatus.Successful:
				descriptionText.ApplyTheme(completeDescriptionTextTheme);
				Go.killAllTweensWithTarget(failStrikeoutSprite);
				failStrikeoutSprite.gameObject.SetActive(false);
				m_state.SetState(State.Success);
				break;
			case BlackboardPlayer.ChallengeStatus.Failed:
				descriptionText.ApplyTheme(failDescriptionTextTheme);
			
				// The activeSelf check starts the strikeout only once, growing its width from
				// minWidth to failStrikeoutWidth.
				if (!failStrikeoutSprite.gameObject.activeSelf)
				{
					failStrikeoutSprite.gameObject.SetActive(true);
					failStrikeoutSprite.width = failStrikeoutSprite.minWidth;
					Go.to(failStrikeoutSprite, failStrikeoutDuration, new GoTweenConfig().intProp("width", failStrikeoutWidth));
				}

				timerFailSprite.gameObject.SetActive(true);
				timerSprite.gameObject.SetActive(false);
				m_state.SetState(State.Fail);
				break;
			case BlackboardPlayer.ChallengeStatus.None:
				descriptionText.ApplyTheme(normalDescriptionTextTheme);
				break;
		}

		if (!clientBlackboard.IsChallengeResolved())
		{
			// The timer fill is the clamped remaining time over activeDuration; 15 s left of 30
			// gives 0.5.
			float remainingTime = Mathf.Max(0.0f, clientBlackboard.ChallengeEndTime - clientBlackboard.GetCurrentGameTime());
			timerSprite.fillAmount = remainingTime / m_challenge.multiplayerRequirements.activeDuration;

			// Only a challenge that is not yet resolved can reach NearTimeout, and only within
			// tickingSoundDelay of the end.
			if (remainingTime <= tickingSoundDelay && m_state.State != State.Success && m_state.State != State.Fail)
			{
				m_state.SetState(State.NearTimeout);
			}
		}
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if (m_challenge)
		{
			UpdateChallenge();
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		m_state.StateEntered += OnStateEntered;
	}
	
	void OnStateEntered(State state)
	{
		switch (state)
		{
		case State.Success:
			// ChallengeFailOnComplete swaps the sounds: completing plays the timeout sound and
			// failing plays the failed sound. Otherwise success plays the completed sound and
			// failure plays the timeout sound.
			if (Singleton<NetClient>.Instance.ClientBlackboard.ChallengeFailOnComplete)
			{
				SoundManager.Instance.PlaySound(timeoutSound, SoundGroup.UI);
			}
			else
			{
				SoundManager.Instance.PlaySound(completedSound, SoundGroup.UI);
			}
			break;
		case State.Fail:
			if (Singleton<NetClient>.Instance.ClientBlackboard.ChallengeFailOnComplete)
			{
				SoundManager.Instance.PlaySound(failedSound, SoundGroup.UI);
			}
			else
			{
				SoundManager.Instance.PlaySound(timeoutSound, SoundGroup.UI);
			}
			break;
		case State.NearTimeout:
			SoundManager.Instance.PlaySound(tickingSound, SoundGroup.UI);
			break;
		}
	}
}
