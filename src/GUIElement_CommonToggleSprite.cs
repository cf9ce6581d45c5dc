using UnityEngine;

/// <summary>
/// Flashes a sprite in and out with GoKit chains; IsToggled counts the animating state as on.
/// </summary>
public class GUIElement_CommonToggleSprite : GUIElement_Base
{
	enum State
	{
		AnimatingIn,
		Showing,
		AnimatingOut,
		Hidden,
	}

	public UISprite activeSprite;

	public float flashDuration = 0.25f;
	public float flashFadeOpacity;
	public int flashCount = 8;

	public Color normalColour = Color.green;
	public Color hideColour = Color.red;

	State 			m_state = State.Hidden;
	GoTweenChain	m_chainTween;

	public bool IsToggled
	{
		get
		{
			return(m_state == State.AnimatingIn ||
			   	   m_state == State.Showing);
		}
	}

	public void SetToggled(bool toggled, bool animate)
	{
		// Repeated calls with the same value are ignored, so a running animation is not restarted.
		if(toggled != IsToggled)
		{
			if(m_chainTween != null)
			{
				// Stops the last chain so its handler cannot finish the old state after the
				// switch.
				Go.removeTween(m_chainTween);
			}

			Go.killAllTweensWithTarget(activeSprite.transform);
			Go.killAllTweensWithTarget(activeSprite);

			if(toggled)
			{
				if(animate)
				{
					AnimateIn();
				}
				else
				{
					Show();
				}
			}
			else
			{
				if(animate)
				{
					AnimateOut();
				}
				else
				{
					Hide();
				}
			}
		}
	}

	void AnimateIn()
	{
		// Starts clear and fades to full colour, then blinks toward flashFadeOpacity flashCount
		// times.
		activeSprite.color = new Color(normalColour.r, normalColour.g, normalColour.b, 0);
		activeSprite.enabled = true;

		Color flashColour = new Color(normalColour.r, normalColour.g, normalColour.b, flashFadeOpacity);

		m_chainTween = new GoTweenChain().append(
							new GoTween(activeSprite, flashDuration, new GoTweenConfig().setEaseType(GoEaseType.Linear).colorProp("color", normalColour)))
						 .append(
							new GoTween(activeSprite, flashDuration, new GoTweenConfig().setEaseType(GoEaseType.Linear).colorProp("color", flashColour).setIterations(flashCount, GoLoopType.PingPong)));

		// The end handler sets the final Showing state, and finished chains remove themselves.
		m_chainTween.setOnCompleteHandler(FinishAnimateIn);
		m_chainTween.autoRemoveOnComplete = true;
		m_chainTween.play();

		// Set after play but before any frame runs, so IsToggled is true at once.
		m_state = State.AnimatingIn;
	}

	void FinishAnimateIn(AbstractGoTween goTween)
	{
		Show();
	}

	void Show()
	{
		activeSprite.color = normalColour;
		activeSprite.enabled = true;	
		m_state = State.Showing;
	}

	void AnimateOut()
	{
		// Shows the hide colour, blinks, then fades to clear before hiding.
		Color flashColour = new Color(hideColour.r, hideColour.g, hideColour.b, flashFadeOpacity);
		Color fadeOutColour = new Color(hideColour.r, hideColour.g, hideColour.b, 0);

		activeSprite.color = hideColour;

		m_chainTween = new GoTweenChain().append(
							new GoTween(activeSprite, flashDuration, new GoTweenConfig().setEaseType(GoEaseType.Linear).colorProp("color", flashColour).setIterations(flashCount, GoLoopType.PingPong)))
						 .append(
							new GoTween(activeSprite, flashDuration, new GoTweenConfig().setEaseType(GoEaseType.Linear).colorProp("color", fadeOutColour)));

		m_chainTween.setOnCompleteHandler(FinishAnimateOut);
		m_chainTween.autoRemoveOnComplete = true;
		m_chainTween.play();

		m_state = State.AnimatingOut;
	}

	void FinishAnimateOut(AbstractGoTween goTween)
	{
		Hide();
	}

	void Hide()
	{
		activeSprite.enabled = false;
		m_state = State.Hidden;
	}

	void Awake()
	{
		// Starts hidden so state and sprite agree before any toggle.
		Hide();
	}
}
