using UnityEngine;

public class GUIWorldSpaceLabel : MonoBehaviour
{
	public float showDuration = 0.15f;
	public float hideDuration = 0.4f;
	public float baseWidth = 200;
	public float minWidth = 400;
	public float maxWidth = 600;
	public bool constrainToScreen = true;
	public float screenPaddingLeft = 150;
	public float screenPaddingRight = 150;
	public float screenPaddingTop = 400;
	public float screenPaddingBottom = 150;
	public float warningInterval = 0.5f;
	public int warningCount = 3;
	
	GUIGameObjectFollower m_follower;
	public GUIGameObjectFollower Follower
	{
		get { return (m_follower); }
	}
	
	public bool IsShowing
	{
		get { return (m_state.State == State.Showing); }
	}

	public bool IsHidden
	{
		get { return (m_state.State == State.Hidden); }
	}

	public string CostumeIconName
	{
		get { return costumeIcon.spriteName; }
		set { costumeIcon.spriteName = value; }
	}
	
	public string Text
	{
		get { return (label.text); }
		set
		{
			label.text = value;
			// Width is the printed text width plus the base width, clamped to the range: 150 px of
			// text gives 350, raised to 400.
			background.width = (int) Mathf.Clamp(label.printedSize.x + baseWidth, minWidth, maxWidth);
		}
	}
	
	public string IconName
	{
		get { return (icon.spriteName); }
		set { icon.spriteName = value; }
	}
	
	public int Width
	{
		get { return (background.width); }
	}
	
	public UISprite costumeIcon;
	public UILabel label;
	public UISprite icon;
	public UIWidget root;
	public UIWidget background;
	public GameObject warningObject;
	
	public Sound warningSound;
	
	float m_warningsShown;
	float m_timeUntilWarning;
	bool m_iconIsVisible;

	SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();

	enum State
	{
		Init,
		Showing,
		Hiding,
		Hidden,
	}

	public void ShowLabel()
	{
		// Sets the icon back to full and restarts the warning delay, so a new warning round starts
		// warningInterval after showing.
		m_timeUntilWarning = warningInterval;
		m_iconIsVisible = true;
		
		Go.killAllTweensWithTarget(icon);
		icon.alpha = 1.0f;
		
		Go.killAllTweensWithTarget(root);
		root.alpha = 0.0f;
		Go.to(root, showDuration, new GoTweenConfig()
			.floatProp("alpha", 1.0f)
			.setEaseType(GoEaseType.Linear));
		
		m_state.SetState(State.Showing);
	}

	public void HideLabel()
	{
		Go.killAllTweensWithTarget(root);
		Go.to(root, hideDuration, new GoTweenConfig()
			.floatProp("alpha", 0.0f)
			.setEaseType(GoEaseType.Linear));
		
		m_state.SetState(State.Hiding);
	}

	void OnEnable()
	{
		m_state.StateEntered += OnStateEntered;

        // Starts invisible; only ShowLabel fades the root in.
        root.alpha = 0;
		m_state.SetState(State.Init);
		m_warningsShown = 0;
		m_timeUntilWarning = 0;
		HideWarning();
	}

	void OnDisable()
	{
		Go.killAllTweensWithTarget(root);
		root.alpha = 0;
		m_state.SetState(State.Hidden);
		m_state.StateEntered -= OnStateEntered;
	}

	void Awake()
	{
		m_follower = GetComponent<GUIGameObjectFollower>();
	}

	void ShowWarning()
	{
		warningObject.SetActive(true);
		SoundManager.Instance.PlaySound(warningSound, SoundGroup.UI);
	}

	void HideWarning()
	{
		warningObject.SetActive(false);
	}

	void Update()
	{
		m_state.UpdateState();
		
		switch (m_state.State)
		{
			case State.Hiding:
				if (m_state.StateRealTime >= hideDuration)
				{
					m_state.SetState(State.Hidden);
				}
				break;
		}
		
		// Keeps running after the last warning until the timer runs out, so the final warning
		// object still gets hidden.
		if (m_warningsShown < warningCount || m_timeUntilWarning > 0.0f)
		{
			m_timeUntilWarning -= Time.deltaTime;
			if (m_warningsShown < warningCount && m_timeUntilWarning <= 0.0f)
			{
				m_timeUntilWarning = warningInterval;
				m_warningsShown++;
				ShowWarning();
			}
			else if (warningObject.activeSelf && m_timeUntilWarning < 0.2f)
			{
				HideWarning();
			}
		}
	}

	void LateUpdate()
	{
		// The icon fades once, the first time the followed object is on screen after ShowLabel.
		if (m_follower.IsOnScreen && m_iconIsVisible)
		{
			m_iconIsVisible = false;

			Go.to(icon, hideDuration, new GoTweenConfig()
				.floatProp("alpha", 0.0f)
				.setEaseType(GoEaseType.Linear));
		}
		
		if (constrainToScreen)
		{
			Vector3 pos = transform.localPosition;
			
			float maxWidth = Mathf.Max(background.width - 300.0f, 0.0f); // some sort of offset because the background art is not centered
			
			// Half the screen size in UI units, because local position is measured from the
			// centre.
			int screenWidth = (int) (UICamera.mainCamera.pixelWidth * UIRoot.GetPixelSizeAdjustment(gameObject) / 2.0f);
			int screenHeight = (int) (UICamera.mainCamera.pixelHeight * UIRoot.GetPixelSizeAdjustment(gameObject) / 2.0f);
			pos.x = Mathf.Clamp(pos.x, -screenWidth + screenPaddingLeft, screenWidth - screenPaddingRight - maxWidth);
			pos.y = Mathf.Clamp(pos.y, -screenHeight + screenPaddingBottom, screenHeight - screenPaddingTop);
			
			transform.localPosition = pos;
		}
	}

	void OnStateEntered(State state)
	{
	}
}
