/*
 * Shows a coin or token total that pops up when a count changes, hides itself after a delay, and
 * cycles between coins and tokens while the pause or game-over screen is open. SetCoinCount,
 * SetTokenCount and ShowAddedCoinCount only update labels and raise change flags. The per-frame
 * state update reads and clears those flags to pick the next state. Entering a state runs the show
 * or hide scale tween, and leaving a hide state deactivates the container that was shrunk.
 * ShowAddedCoinCount also runs its own floating "+" label animation, separate from the state
 * machine.
 */
using System;
using UnityEngine;

public class GUIPiece_GameCoinCount : GUIPiece
{
	// Child widgets.
	public GUITransition transition;
	public Transform coinsContainer;
	public UILabel coinCountText;
	public Transform tokensContainer;
	public UILabel tokenCountText;
	
	// Added coins.
	[Header("Added coins")]
	public Transform addedCoinsPivot;
	public Transform addedCoinsContainer;
	public UILabel addedCoinCountText;
	
	// Cycling settings.
	public float autoHideDelay = 2.0f;
	public float pauseAutoHideDelay = 0.1f;
	public float cycleTransitionDuration = 0.3f;
	public GoEaseType cycleHideEaseType = GoEaseType.QuadInOut;
	public GoEaseType cycleShowEaseType = GoEaseType.QuadInOut;
	public Vector3 cycleHideScale = new Vector3(1.0f, 0.0f, 1.0f);
	
	// Added coins settings.
	public Vector3 addedCoinsStartOffset = new Vector3(0.0f, 150.0f);
	public float addedCoinsContainerAngleMax = 20.0f;
	public float addedCoinsScaleUpDuration = 0.5f;
	public float addedCoinsEndScale = 0.5f;
	public float addedCoinsEndAlpha = 0.25f;
	public float addedCoinsShowDuration = 1.0f;
	public GoEaseType addedCoinsShowEaseType = GoEaseType.CubicOut;
	
	// Public properties.
	public bool BlockAutoShow { get; set; }
	/// <summary>
	/// True in every state except Hidden, including the two mid-cycle hide states.
	/// </summary>
	public bool IsShowingCoinsOrTokens { get { return m_stateMachine.State != State.Hidden; } }
	
	// Private properties.
	private bool ShouldCycle { get { return GUIScreen.Get<GUIScreen_GamePause>().IsOpen || GUIScreen.Get<GUIScreen_GameOver>().IsOpen; } }
	
	// States.
	private enum State
	{
		Hidden,
		ShowingCoins,
		/// <summary>
		/// Both hide states last cycleTransitionDuration of state time, matching their shrink
		/// tween, before moving to the other show state.
		/// </summary>
		HideCoinsToShowTokens,
		ShowingTokens,
		HideTokensToShowCoins
	}
	
	// State machine.
	SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	
	// Private members.
	int m_lastCoinCount;
	int m_lastTokenCount;
	/// <summary>
	/// Compared against the current state's stateRealTime, so it is an offset within the state
	/// rather than an absolute clock.
	/// </summary>
	float m_autoHideTime;
	bool m_hasCoinCountChanged;
	bool m_hasAddedCoins;
	bool m_hasTokenCountChanged;
	
	// Methods.
	public void SetCoinCount(int coinCount)
	{
		// An equal value is ignored, so resending the same total does not re-trigger the pop-up or
		// extend the auto-hide timer.
		if (coinCount != m_lastCoinCount)
		{
			coinCountText.text = coinCount.ToString("N0");
			m_lastCoinCount = coinCount;
			m_hasCoinCountChanged = true;
		}
	}
	
	public void ShowAddedCoinCount(Vector3 worldPosition, int addedCoinCount)
	{
		addedCoinCountText.text = addedCoinCount.ToString("+N0");
		addedCoinCountText.alpha = 1.0f;
		
		// Kill any active tweens.
		Go.killAllTweensWithTarget(addedCoinCountText);
		
		// Setup container.
		Vector3 localPosition = GUIUtils.WorldToLocalPosition(worldPosition, addedCoinsPivot) + addedCoinsStartOffset;
		// The start point is the world position mapped into addedCoinsPivot's space plus
		// addedCoinsStartOffset; the position tween below then carries the label back to the
		// container's local origin.
		addedCoinsContainer.localPosition = localPosition;
		// Random tilt in degrees; with the default of 20 it falls between -20 and 20.
		addedCoinsContainer.localEulerAngles = new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-addedCoinsContainerAngleMax, addedCoinsContainerAngleMax));
		// Starts at zero scale so the elastic tween grows it from nothing.
		addedCoinsContainer.localScale = Vector3.zero;
		addedCoinsContainer.gameObject.SetActive(true);
		
		// Start showing added count.
		Go.killAllTweensWithTarget(addedCoinsContainer);
		// The two tweens run together: the scale-up completes first and chains the shrink and
		// fade, while the position tween runs the full show duration and deactivates the container
		// at the end.
		Go.to(addedCoinsContainer, addedCoinsScaleUpDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.ElasticOut).onComplete(OnAddedCoinsScaleTweenComplete));
		Go.to(addedCoinsContainer, addedCoinsShowDuration, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(addedCoinsShowEaseType).onComplete(OnAddedCoinsTweenComplete));

		// Read by the state machine to bring up the coin total, or to switch away from tokens.
		m_hasAddedCoins = true;
	}
	
	void OnAddedCoinsScaleTweenComplete(AbstractGoTween tween)
	{
		// Uses the time left in the show; with defaults 1.0 - 0.5 = 0.5 s, so the shrink and fade
		// end together with the position tween.
		float scaleTweenDuration = addedCoinsShowDuration - addedCoinsScaleUpDuration;
		Go.to(addedCoinsContainer, scaleTweenDuration, new GoTweenConfig().scale(addedCoinsEndScale).setEaseType(addedCoinsShowEaseType));
		Go.to(addedCoinCountText, scaleTweenDuration, new GoTweenConfig().floatProp("alpha", addedCoinsEndAlpha).setEaseType(addedCoinsShowEaseType));
	}
	
	void OnAddedCoinsTweenComplete(AbstractGoTween tween)
	{
		addedCoinsContainer.gameObject.SetActive(false);
	}

	public void SetTokenCount(int tokenCount)
	{
		// Same change check as SetCoinCount, but the raised flag makes the token total win over
		// coins when showing from Hidden.
		if (tokenCount != m_lastTokenCount)
		{
			tokenCountText.text = tokenCount.ToString("N0");
			m_lastTokenCount = tokenCount;
			m_hasTokenCountChanged = true;
		}
	}
	
	void OnStateEntered(State newState)
	{
		switch (newState)
		{
		case State.Hidden:
			transition.Hide();
			break;
		case State.ShowingCoins:
			transition.Show();
			coinsContainer.gameObject.SetActive(true);
		    tokensContainer.gameObject.SetActive(false);
			Go.killAllTweensWithTarget(coinsContainer);
			// Each show first flattens the container to cycleHideScale (Y = 0 by default) and
			// tweens it to full scale, so it unfolds vertically.
			coinsContainer.localScale = cycleHideScale;
			Go.to(coinsContainer, cycleTransitionDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(cycleShowEaseType));
			break;
		case State.HideCoinsToShowTokens:
			Go.killAllTweensWithTarget(coinsContainer);
			Go.to(coinsContainer, cycleTransitionDuration, new GoTweenConfig().scale(cycleHideScale).setEaseType(cycleHideEaseType));
			break;
		case State.ShowingTokens:
			transition.Show();
			tokensContainer.gameObject.SetActive(true);
			coinsContainer.gameObject.SetActive(false);
			Go.killAllTweensWithTarget(tokensContainer);
			tokensContainer.localScale = cycleHideScale;
			Go.to(tokensContainer, cycleTransitionDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(cycleShowEaseType));
			break;
		case State.HideTokensToShowCoins:
			Go.killAllTweensWithTarget(tokensContainer);
			Go.to(tokensContainer, cycleTransitionDuration, new GoTweenConfig().scale(cycleHideScale).setEaseType(cycleHideEaseType));
			break;
		}
	}
	
	/// <summary>
	/// The shrunk container is deactivated only on leaving the hide state, so it stays visible for
	/// the whole shrink tween.
	/// </summary>
	void OnStateExited(State state, State nextState)
	{
		switch (state)
		{
		case State.HideCoinsToShowTokens:
			coinsContainer.gameObject.SetActive(false);
			break;
		case State.HideTokensToShowCoins:
			tokensContainer.gameObject.SetActive(false);
			break;
		}
	}
	
	void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
		case State.Hidden:
			// Cycling overrides BlockAutoShow and always begins with coins.
			if (ShouldCycle) 
			{
				m_stateMachine.SetState(State.ShowingCoins);
			}
			else if (!BlockAutoShow)
			{
				// A pending token change wins over coin changes when leaving Hidden.
				if (m_hasTokenCountChanged) 
				{
					m_stateMachine.SetState(State.ShowingTokens);
				}
				else if (m_hasCoinCountChanged || m_hasAddedCoins)
				{
					m_stateMachine.SetState(State.ShowingCoins);
				}
			}
			break;
		case State.ShowingCoins:
			// Each change restarts the countdown, and the flags are cleared here. For example, a
			// change at state time 1.0 hides at 3.0 with the default 2 s delay.
			if (m_hasCoinCountChanged || m_hasAddedCoins)
			{
				m_hasCoinCountChanged = false;
				m_hasAddedCoins = false;
				m_autoHideTime = stateRealTime + autoHideDelay;
			}
			else if (stateRealTime >= m_autoHideTime)
			{
				// After the timeout, it moves on to tokens if cycling or if a token change is
				// still pending; otherwise it hides.
				if (!ShouldCycle && !m_hasTokenCountChanged) 
				{
					m_stateMachine.SetState(State.Hidden);
				}
				else
				{
					m_stateMachine.SetState(State.HideCoinsToShowTokens);
				}
			}
			break;
		case State.HideCoinsToShowTokens:
			if (stateRealTime >= cycleTransitionDuration)
			{
				m_stateMachine.SetState(State.ShowingTokens);
			}
			break;
		case State.ShowingTokens:
			// Added coins interrupt the token view at once, but a plain coin count change only
			// switches after the token timeout.
			if (m_hasAddedCoins)
			{
				m_stateMachine.SetState(State.HideTokensToShowCoins);
			}
			else if (m_hasTokenCountChanged)
			{
				m_hasTokenCountChanged = false;
				m_autoHideTime = stateRealTime + autoHideDelay;
			}
			else if (stateRealTime >= m_autoHideTime)
			{
				if (ShouldCycle || m_hasCoinCountChanged) 
				{
					m_stateMachine.SetState(State.HideTokensToShowCoins);
				}
				else
				{
					m_stateMachine.SetState(State.Hidden);
				}
			}
			break;
		case State.HideTokensToShowCoins:
			if (stateRealTime >= cycleTransitionDuration)
			{
				m_stateMachine.SetState(State.ShowingCoins);
			}
			break;
		}
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		
		// Init coin count.
		m_lastCoinCount = SaveGameManager.Coins;
		coinCountText.text = m_lastCoinCount.ToString("N0");
		m_hasCoinCountChanged = false;

		// Init token count.
		m_lastTokenCount = SaveGameManager.Tokens;
		tokenCountText.text = m_lastTokenCount.ToString("N0");
		m_hasTokenCountChanged = false;

		// Sets the auto-hide point for a coin show that starts with no pending change, such as one
		// started by cycling, to autoHideDelay into the state.
		m_autoHideTime = autoHideDelay;
		
		// Init added count.
		addedCoinsContainer.gameObject.SetActive(false);
		m_hasAddedCoins = false;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// When blocking auto show, force a hide if we are showing the coin count.
		if (!ShouldCycle && BlockAutoShow && m_stateMachine.State != State.Hidden)
		{
			// Cycling takes precedence over BlockAutoShow; otherwise a block forces the piece back
			// to Hidden from any state.
			m_stateMachine.SetState(State.Hidden);
		}
		
		// Update state.
		m_stateMachine.UpdateState();
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// Setup state machine.
		m_stateMachine.SetState(State.Hidden);
		// The handlers are attached after the initial SetState, so that call runs none of them.
		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateExited += OnStateExited;
		m_stateMachine.StateUpdated += OnStateUpdated;
	}
}
