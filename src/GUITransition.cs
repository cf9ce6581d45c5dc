using UnityEngine;

/// <summary>
/// Shows and hides a group of widgets: fades the widget (or panel) on this object, whose alpha the
/// group's children inherit, and moves and scales this transform from a hidden pose to the pose it
/// was laid out in. Runs on real time, so it plays while the game is paused. A hidden transition
/// deactivates its object, so nothing in it can be clicked.
/// </summary>
public class GUITransition : MonoBehaviour
{
	[Header("Show")]
	[Tooltip("Shown with the screen or piece that holds it; otherwise only when its owner asks")]
	public bool autoShow = true;
	public float showDuration = 0.3f;
	public GoEaseType showEaseType = GoEaseType.QuadOut;

	[Header("Hide")]
	public float hideDuration = 0.3f;
	public GoEaseType hideEaseType = GoEaseType.QuadIn;

	[Header("Hidden pose")]
	public bool fade = true;
	[Tooltip("Added to the local position when hidden")]
	public Vector3 hiddenOffset = Vector3.zero;
	[Tooltip("Multiplies the local scale when hidden")]
	public Vector3 hiddenScale = Vector3.one;

	//------------------------------------------------------------------------------------------

	private enum State
	{
		Hidden,
		Showing,
		Hiding
	}

	private State m_state = State.Hidden;
	private float m_startTime;
	private float m_startProgress;
	private bool m_isInitialised;
	private UIWidget m_widget;
	private UIPanel m_panel;
	private float m_shownAlpha = 1f;
	private Vector3 m_shownPosition;
	private Vector3 m_shownScale;

	//------------------------------------------------------------------------------------------

	/// <summary>
	/// True from Show until Hide, including while the show still plays.
	/// </summary>
	public bool IsShowing
	{
		get { return m_state == State.Showing; }
	}

	/// <summary>
	/// True once the show has finished playing.
	/// </summary>
	public bool IsShown
	{
		get { return m_state == State.Showing && Progress >= 1f; }
	}

	/// <summary>
	/// True while the hide plays.
	/// </summary>
	public bool IsHiding
	{
		get { return m_state == State.Hiding && Progress > 0f; }
	}

	/// <summary>
	/// True once the hide has finished playing (or the transition was never shown).
	/// </summary>
	public bool IsHidden
	{
		get { return m_state == State.Hidden || (m_state == State.Hiding && Progress <= 0f); }
	}

	public bool IsTransitioning
	{
		get { return (m_state == State.Showing && !IsShown) || IsHiding; }
	}

	/// <summary>
	/// How far shown the transition is, from 0 (hidden) to 1 (shown), before easing.
	/// </summary>
	private float Progress
	{
		get
		{
			float elapsed = Time.realtimeSinceStartup - m_startTime;
			switch (m_state)
			{
			case State.Showing:
				return showDuration > 0f ? Mathf.Clamp01(m_startProgress + elapsed / showDuration) : 1f;
			case State.Hiding:
				return hideDuration > 0f ? Mathf.Clamp01(m_startProgress - elapsed / hideDuration) : 0f;
			default:
				return 0f;
			}
		}
	}

	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Starts showing, from wherever a hide has got to. Returns how long the show takes, or 0 if
	/// already showing.
	/// </summary>
	public float Show()
	{
		if (IsShowing)
		{
			return 0f;
		}

		Initialise();
		float progress = Progress;
		gameObject.SetActive(true);
		m_state = State.Showing;
		m_startTime = Time.realtimeSinceStartup;
		m_startProgress = progress;
		Apply();

		return (1f - progress) * showDuration;
	}

	/// <summary>
	/// Starts hiding, from wherever a show has got to. Returns how long the hide takes, or 0 if
	/// not showing.
	/// </summary>
	public float Hide()
	{
		if (!IsShowing)
		{
			return 0f;
		}

		Initialise();
		float progress = Progress;
		m_state = State.Hiding;
		m_startTime = Time.realtimeSinceStartup;
		m_startProgress = progress;
		Apply();

		return progress * hideDuration;
	}

	public void SnapShow()
	{
		Initialise();
		gameObject.SetActive(true);
		m_state = State.Showing;
		m_startTime = Time.realtimeSinceStartup;
		m_startProgress = 1f;
		Apply();
	}

	public void SnapHide()
	{
		Initialise();
		m_state = State.Hidden;
		Apply();
		gameObject.SetActive(false);
	}

	public void SetVisible(bool visible, bool snap = false)
	{
		if (visible)
		{
			if (snap)
			{
				SnapShow();
			}
			else
			{
				Show();
			}
		}
		else
		{
			if (snap)
			{
				SnapHide();
			}
			else
			{
				Hide();
			}
		}
	}

	//------------------------------------------------------------------------------------------

	/// <summary>
	/// Records the laid-out pose as the shown one; run before the first change of state, which may
	/// come before Awake if the object starts inactive.
	/// </summary>
	private void Initialise()
	{
		if (m_isInitialised)
		{
			return;
		}
		m_isInitialised = true;

		m_widget = GetComponent<UIWidget>();
		m_panel = GetComponent<UIPanel>();
		if (m_widget)
		{
			m_shownAlpha = m_widget.alpha;
		}
		else if (m_panel)
		{
			m_shownAlpha = m_panel.alpha;
		}
		m_shownPosition = transform.localPosition;
		m_shownScale = transform.localScale;
	}

	/// <summary>
	/// Sets alpha, position and scale for the current progress.
	/// </summary>
	private void Apply()
	{
		float progress = Progress;
		float ratio = (m_state == State.Hiding)
			? 1f - MathUtils.GetEaseRatio(hideEaseType, 1f - progress, 1f)
			: MathUtils.GetEaseRatio(showEaseType, progress, 1f);

		if (fade)
		{
			float alpha = Mathf.Lerp(0f, m_shownAlpha, ratio);
			if (m_widget)
			{
				m_widget.alpha = alpha;
			}
			else if (m_panel)
			{
				m_panel.alpha = alpha;
			}
		}
		transform.localPosition = Vector3.LerpUnclamped(m_shownPosition + hiddenOffset, m_shownPosition, ratio);
		transform.localScale = Vector3.LerpUnclamped(Vector3.Scale(m_shownScale, hiddenScale), m_shownScale, ratio);
	}

	//------------------------------------------------------------------------------------------

	private void Awake()
	{
		Initialise();
		if (m_state == State.Hidden)
		{
			Apply();
		}
	}

	/// <summary>
	/// A transition not shown by the time it starts is deactivated, so it is not drawn hidden.
	/// </summary>
	private void Start()
	{
		if (m_state == State.Hidden)
		{
			gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (m_state == State.Hidden)
		{
			return;
		}

		Apply();

		if (m_state == State.Hiding && Progress <= 0f)
		{
			m_state = State.Hidden;
			gameObject.SetActive(false);
		}
	}
}
