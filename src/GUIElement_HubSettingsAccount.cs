using UnityEngine;

/// <summary>
/// Settings row for one online account: status label, link/unlink toggle and a strip of feature
/// buttons laid out by what the account supports.
/// </summary>
public class GUIElement_HubSettingsAccount : GUIElement_Base
{
	public UISprite iconSprite;
	public GUIButton toggleButton;
	public UILabel statusLabel;
	public GUIButtonTheme connectedButtonTheme;
	public GUIButtonTheme disconnectedButtonTheme;
	public string connectedText = "ACCOUNT_STATUS_CONNECTED";
	public string disconnectedText = "ACCOUNT_STATUS_CONNECT";
	public UILabel playerNameLabel;
	public GameObject pendingObject;
	public Transform featureButtonContainer;
	public int playerNameFeatureButtonOffset = 60;
	public int featureButtonOffset = -180;
	public GUIButton leaderboardsButton;
	public GUIButton achievementsButton;
	public GUIButton questsButton;
	public GUIButton homeButton;
	public GUIButton webPageButton;
	
	private OnlineAccount m_account;
	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();
	
	// Events
	public System.Action<GUIElement_HubSettingsAccount> ShowLinkErrorClicked;
	
	
	//-----//
	// API //
	//-----//
	
	public OnlineAccount Account
	{
		get { return m_account; }
		// Requires a non-null account; the icon is taken from it at once.
		set
		{
			m_account = value;
			iconSprite.spriteName = m_account.iconName;
		}
	}
	
	/// <summary>
	/// Forces a re-entry into None so the row is rebuilt from the account's current state on each
	/// show.
	/// </summary>
	public void OnShowing()
	{
		// Trigger initial state
		m_state.SetState(State.None, false);
	}
	
	public void OnHiding()
	{
	}
	
	
	//---------//
	// Private //
	//---------//
	
	private enum State
	{
		None,
		Disconnected,
		Processing,
		Linked,
		Error,
	}
	
	/// <summary>
	/// Polled every frame; Linked wins over Processing, which wins over Error, so a linked account
	/// never shows as busy or failed.
	/// </summary>
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		State newState;
		
		if (m_account.IsLinked)
		{
			newState = State.Linked;
		}
		else if (m_account.IsProcessing)
		{
			newState = State.Processing;
		}
		else if (m_account.HasError)
		{
			newState = State.Error;
		}
		else
		{
			newState = State.Disconnected;
		}
		
		m_state.SetState(newState, false);
	}
	
	/// <summary>
	/// Each case sets every widget, so the look never depends on the state being left.
	/// </summary>
	private void OnStateEntered(State state)
	{
		switch (state)
		{
			case State.None:
			{
				statusLabel.text = string.Empty;
				statusLabel.enabled = true;
							
				toggleButton.Theme = disconnectedButtonTheme;
				toggleButton.IsSelected = false;
				
				pendingObject.SetActive(false);
				
				playerNameLabel.enabled = false;
				break;
			}
			case State.Disconnected:
			{
				GUIUtils.SetTerm(statusLabel, disconnectedText);
				statusLabel.enabled = true;
				
				toggleButton.Theme = disconnectedButtonTheme;
				toggleButton.IsSelected = false;
				
				pendingObject.SetActive(false);
				
				playerNameLabel.enabled = false;
				break;
			}
			case State.Processing:
			{
				statusLabel.enabled = false;
				
				toggleButton.Theme = connectedButtonTheme;
				toggleButton.IsSelected = true;
				
				pendingObject.SetActive(true);
				
				playerNameLabel.enabled = false;
				break;
			}
			case State.Linked:
			{
				GUIUtils.SetTerm(statusLabel, connectedText);
				statusLabel.enabled = true;
				
				toggleButton.Theme = connectedButtonTheme;
				toggleButton.IsSelected = false;
				
				pendingObject.SetActive(false);
				
				playerNameLabel.text = m_account.AccountName;
				playerNameLabel.enabled = true;
				break;
			}
			case State.Error:
			{
				GUIUtils.SetTerm(statusLabel, disconnectedText);
				statusLabel.enabled = true;
				
				toggleButton.Theme = disconnectedButtonTheme;
				toggleButton.IsSelected = false;
				
				pendingObject.SetActive(false);
				
				playerNameLabel.enabled = false;
				break;
			}
		}
		
		// Update feature buttons
		UpdateFeatureButtons(state);
	}
	
	/// <summary>
	/// Lays out visible buttons from x=0 stepping by featureButtonOffset; hidden ones take no slot.
	/// With three visible and -180, they sit at 0, -180, -360 and offset ends at -540.
	/// </summary>
	private void UpdateFeatureButtons(State state)
	{
		int offset = 0;
		bool linked = state == State.Linked;
		
		if (m_account.CanShowWebPage)
		{
			webPageButton.gameObject.SetActive(true);
			webPageButton.transform.localPosition = new Vector3(offset, 0.0f);
			offset += featureButtonOffset;
		}
		else
		{
			webPageButton.gameObject.SetActive(false);
		}
		
		if (m_account.CanShowAccountHome)
		{
			homeButton.gameObject.SetActive(true);
			homeButton.transform.localPosition = new Vector3(offset, 0.0f);
			homeButton.IsDisabled = !linked;
			offset += featureButtonOffset;
		}
		else
		{
			homeButton.gameObject.SetActive(false);
		}
		
		if (m_account.CanShowAchievements)
		{
			achievementsButton.gameObject.SetActive(true);
			achievementsButton.transform.localPosition = new Vector3(offset, 0.0f);
			achievementsButton.IsDisabled = !linked;
			offset += featureButtonOffset;
		}
		else
		{
			achievementsButton.gameObject.SetActive(false);
		}
		
		if (m_account.CanShowLeaderboards)
		{
			leaderboardsButton.gameObject.SetActive(true);
			leaderboardsButton.transform.localPosition = new Vector3(offset, 0.0f);
			leaderboardsButton.IsDisabled = !linked;
			offset += featureButtonOffset;
		}
		else
		{
			leaderboardsButton.gameObject.SetActive(false);
		}
		
		if (m_account.CanShowQuests)
		{
			questsButton.gameObject.SetActive(true);
			questsButton.transform.localPosition = new Vector3(offset, 0.0f);
			questsButton.IsDisabled = !linked;
			offset += featureButtonOffset;
		}
		else
		{
			questsButton.gameObject.SetActive(false);
		}
		
		// Resize player name label
		playerNameLabel.width = (int)playerNameLabel.transform.localPosition.x - (int)featureButtonContainer.localPosition.x - offset + playerNameFeatureButtonOffset;
	}
	
	/// <summary>
	/// Clicks are ignored while a link or unlink is in progress.
	/// </summary>
	private void OnButtonClicked(GUIButton button)
	{
		if (m_account.IsProcessing)
		{
			return;
		}
	
		if (button == toggleButton)
		{
			if (m_account.IsLinked)
			{
				m_account.ManualUnlink();
			}
			else
			{
				m_account.ManualLink();
			}
		}
		else if (button == achievementsButton)
		{
			m_account.ShowAchievements();
		}
		else if (button == leaderboardsButton)
		{
			m_account.ShowLeaderboards();
		}
		else if (button == questsButton)
		{
			m_account.ShowQuests();
		}
		else if (button == homeButton)
		{
			m_account.ShowAccountHome();
		}
		else if (button == webPageButton)
		{
			m_account.ShowWebPage();
		}
	}

	private void Awake()
	{
		toggleButton.Clicked += OnButtonClicked;
		homeButton.Clicked += OnButtonClicked;
		achievementsButton.Clicked += OnButtonClicked;
		leaderboardsButton.Clicked += OnButtonClicked;
		questsButton.Clicked += OnButtonClicked;
		webPageButton.Clicked += OnButtonClicked;

		m_state.StateEntered += OnStateEntered;
		m_state.StateUpdated += OnStateUpdated;
	}
	
	/// <summary>
	/// Passes true here, unlike OnShowing, for the very first state.
	/// </summary>
	private void Start()
	{
		// Initial state
		m_state.SetState(State.None, true);
	}
	
	private void Update()
	{
		m_state.UpdateState();
	}
}
