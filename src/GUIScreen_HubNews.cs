using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hub > News screen
/// </summary>
public class GUIScreen_HubNews : GUIScreen
{
	/// <summary>
	/// Flow: LoadingNews waits for the load callback, then ShowingNewsItem and NewsItemVisible;
	/// navigating passes through HidingNewsItem back to ShowingNewsItem, or ends in NoNews or
	/// Error.
	/// </summary>
	private enum State
	{
		LoadingNews,
		ShowingNewsItem,
		NewsItemVisible,
		HidingNewsItem,
		NoNews,
		Error
	}

	[Header("News Item")]
	public string				titleText = "News";
	public int					newsItemCentreOffset = 100;
	public float				newsItemShowDuration = 0.5f;
	public GoEaseType			newsItemShowEaseType = GoEaseType.QuintOut;
	public float				newsItemHideDuration = 0.3f;
	public GoEaseType			newsItemHideEaseType = GoEaseType.QuintOut;
	public Transform			newsItemContainer = null;
	public GUITransition 		newsItemTransition = null;
	public GUIElement_HubNewsItem newsItem = null;
	public UIScrollView			scrollView = null;
	public Transform			entryNode = null;
	public Transform 			nextNode = null;
	public Transform			previousNode = null;
	public GUITransition		indexTransition = null;
	public UILabel				indexLabel = null;

	[Header("Previous/Next buttons")]
	public GUITransition		nextButtonTransition = null;
	public GUIButton 			nextButton = null;
	public GUITransition		previousButtonTransition = null;
	public GUIButton			previousButton = null;
	public GUINotificationIndicator nextNotificationIndicator;

	[Header("Loading/Error Information")]
	public float				minLoadDuration = 1.0f;
	public GUITransition		loadingTransition = null;
	public GUITransition		errorTransition = null;
	public UILabel				errorReasonLabel = null;
	public GUITransition		noNewsTransition = null;
	public string				errorLabelText = "ERROR_CODE";

	// Internal data
	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	/// <summary>
	/// Set only by the load callback and cleared on entering LoadingNews, so a stale result from an
	/// earlier open is not reused.
	/// </summary>
	private	bool	m_hasLoaded;
	private OnlineClient.Result m_lastResult;
	private OnlineNewsItem m_nextOnlineNewsItem;
	/// <summary>
	/// Slide direction for the next item: 1 after moving right, -1 after moving left, 0 for the
	/// first item, which slides in from wherever the container already is.
	/// </summary>
	private int				m_nextTransitionDir;

	/// <summary>
	/// Gets whether or not there are any new news
	/// </summary>
    public static bool HasNewNews
    {
        get
        {
			return NewNewsCount > 0;
        }
    }

	/// <summary>
	/// Gets the number of new news
	/// </summary>
	public static int NewNewsCount
	{
		// Counts across all loaded items, for example 2 unviewed of 5 gives 2; an empty list gives
		// 0.
		get
		{
			int newCount = 0;
			foreach ( OnlineNewsItem item in OnlineManager.Instance.NewsItems )
			{
				if ( item.Viewed == false )
				{
					newCount++;
				}
			}
			return newCount;
		}
	}

    /// <summary>
    /// Called when the back button is pressed.
    /// Allows to override default back behavior.
    /// </summary>
    /// <returns>True if we have handles the back action, False otherwise</returns>
    public override bool OnBack()
    {
        return GUIScreenManager.PopScreen();
    }

    /// <summary>
    /// Called before the screen is opened.
    /// </summary>
    public override void OnOpening()
    {
        // Call base
        base.OnOpening();

		AnalyticsManager.SendEvent( "open_news" );

		// Subscribed before loading starts so a callback during LoadNews is not missed; removed
		// again in OnClosing.
		OnlineManager.Instance.NewsItemsLoaded += OnNewsItemsLoaded;
		m_stateMachine.SetState( State.LoadingNews, true );
    }

    /// <summary>
    /// Called after the screen is opened.
    /// </summary>
    public override void OnOpened()
    {
        // Call base
        base.OnOpened();

        // Show back button
		if ( UICamera.currentScheme != UICamera.ControlScheme.Controller )
	        GUIPiece.Get<GUIPiece_CommonBackButton>().Show();
    }

    /// <summary>
    /// Called before the screen is closed.
    /// </summary>
    public override void OnClosing()
    {
        // Call base
        base.OnClosing();

        // Hide back button and coin display
	    GUIPiece.Get<GUIPiece_CommonBackButton>().Hide();
		GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();
		// Unsubscribed so a load finishing after close cannot change this screen's state.
		OnlineManager.Instance.NewsItemsLoaded -= OnNewsItemsLoaded;
		// reset slide position
		Go.killAllTweensWithTarget( newsItemContainer );
		// Slides the container back to the entry node so the next open starts from a known place.
		Go.to( newsItemContainer, newsItemHideDuration, new GoTweenConfig().position( entryNode.position ).setEaseType( newsItemHideEaseType ) );
    }

    /// <summary>
    /// Called while open, after Update() has been called.
    /// </summary>
    public override void OnUpdate()
    {
        // Call base
        base.OnUpdate();

		m_stateMachine.UpdateState();
    }

    // Cache the Unity events
    protected override void Awake()
    {
        // Call base
        base.Awake();

		previousButton.Clicked += ( b ) => { OnNavigatedLeft(); };
		nextButton.Clicked += ( b ) => { OnNavigatedRight(); };
		newsItem.NavigatedLeft += OnNavigatedLeft;
		newsItem.NavigatedRight += OnNavigatedRight;
		newsItem.Scrolled += OnScrolled;
		newsItem.Focused += OnFocused;
		
		m_stateMachine.StateUpdated += OnStateUpdated;
		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateExited += OnStateExited;
    }

	private void SetupNewsItem()
	{
		if ( m_lastResult == OnlineClient.Result.OK )
		{
			List<OnlineNewsItem> newsItems = OnlineManager.Instance.NewsItems;
			if ( newsItems.Count == 0 )
			{
				m_stateMachine.SetState( State.NoNews );
			}
			else 
			{
				// Load first non-viewed news item to display first, otherwise show last news item in ordered list
				m_nextOnlineNewsItem = newsItems.Find( n => n.Viewed == false );
				if ( m_nextOnlineNewsItem == null )
				{
					m_nextOnlineNewsItem = newsItems[ newsItems.Count - 1 ];
				}
				ShowNextNewsItem();
			}
		}
		else
		{
			// Any result other than OK leads to the error state with a translated reason.
			string message = GUIUtils.GetTermTranslation( OnlineClient.GetDisplayErrorMessage( m_lastResult ) );
			GUIUtils.SetTerm( errorReasonLabel, errorLabelText, message );
			m_stateMachine.SetState( State.Error );
		}
	}

	/// <summary>
	/// Alternates the two states: from loading or hiding it shows m_nextOnlineNewsItem, and while
	/// showing or visible it hides the current one first; hiding calls back here once its duration
	/// has passed.
	/// </summary>
	private void ShowNextNewsItem()
	{
		switch ( m_stateMachine.State )
		{
			case State.LoadingNews:
			case State.HidingNewsItem:
				m_stateMachine.SetState( State.ShowingNewsItem );
				break;

			case State.ShowingNewsItem:
			case State.NewsItemVisible:
				m_stateMachine.SetState( State.HidingNewsItem );
				break;
		}
	}

	private void OnNewsItemsLoaded( OnlineClient.Result result )
	{
		m_hasLoaded = true;
		m_lastResult = result;
	}

	private void OnNavigatedLeft()
	{
		int nextNewsIndex = OnlineManager.Instance.NewsItems.IndexOf( m_nextOnlineNewsItem ) - 1;
		// The upper bound is always true here because the index was lowered by one; only the lower
		// bound stops at the first item.
		if ( nextNewsIndex >= 0 && nextNewsIndex < OnlineManager.Instance.NewsItems.Count - 1 )
		{
			// Load previous item in order
			m_nextOnlineNewsItem = OnlineManager.Instance.NewsItems[ nextNewsIndex ];
			m_nextTransitionDir = -1;
			ShowNextNewsItem();
		}
	}
	
	private void OnNavigatedRight()
	{
		int nextNewsIndex = OnlineManager.Instance.NewsItems.IndexOf( m_nextOnlineNewsItem ) + 1;
		// If the item is not in the list, IndexOf gives -1 and this moves to index 0.
		if ( nextNewsIndex < OnlineManager.Instance.NewsItems.Count )
		{
			// Load next item in order
			m_nextOnlineNewsItem = OnlineManager.Instance.NewsItems[ nextNewsIndex ];
			m_nextTransitionDir = 1;
			ShowNextNewsItem();

		}
	}

	private void OnScrolled( float amount )
	{
		scrollView.Scroll( amount );
	}

	private void OnFocused( bool isFocused )
	{
		if ( UICamera.currentScheme == UICamera.ControlScheme.Controller )
		{
			previousButton.IsFocused = isFocused;
			nextButton.IsFocused = isFocused;
		}
	}

	private void OnStateEntered( State state )
	{
		switch ( state )
		{
			case State.LoadingNews:
				// The state is set again while it is being entered; the container is reset and
				// hidden until an item is ready.
				newsItemContainer.position = entryNode.position;
				newsItemContainer.gameObject.SetActive( false );
				m_nextOnlineNewsItem = null;
				m_nextTransitionDir = 0;
				m_hasLoaded = false;
				loadingTransition.Show();
				m_stateMachine.SetState( State.LoadingNews );
				OnlineManager.Instance.LoadNews( true );
				break;

            case State.ShowingNewsItem:
				{
					newsItemContainer.gameObject.SetActive( true );
                    newsItemTransition.Show();
					newsItem.Setup( m_nextOnlineNewsItem );
					// Position to move up by length of banner to allow for it to fit
					newsItem.transform.localPosition = new Vector3( 0, newsItemCentreOffset + ( newsItem.background.height / 2 ) );
					// Marked viewed when shown, so the unread count and the first-unviewed choice
					// leave it out from then on.
					m_nextOnlineNewsItem.MarkViewed();
					scrollView.ResetPosition();

					// move to the target position
					if ( m_nextTransitionDir == 1 ) // move to right
					{
						// Starts the slide from the side of the direction travelled, then tweens
						// back to the local origin.
						newsItemContainer.position = nextNode.position;
					}
					else if ( m_nextTransitionDir == -1 ) // move to the left
					{
						newsItemContainer.position = previousNode.position;
					}

					Go.killAllTweensWithTarget( newsItemContainer );
					Go.to( newsItemContainer, newsItemShowDuration, new GoTweenConfig().localPosition( Vector3.zero ).setEaseType( newsItemShowEaseType ) );
					
					List<OnlineNewsItem> items = OnlineManager.Instance.NewsItems;
					int currentNewsItemIndex = items.IndexOf( m_nextOnlineNewsItem );
					nextButtonTransition.SetVisible( currentNewsItemIndex < items.Count - 1 );
					previousButtonTransition.SetVisible( currentNewsItemIndex > 0 );
					
					int newCount = 0;
					// Only unviewed items after the current one count toward the next indicator.
					for ( int i = currentNewsItemIndex + 1; i < items.Count; i++ )
					{
						if ( items[ i ].Viewed == false )
						{
							newCount++;
						}
					}
					nextNotificationIndicator.Count = newCount;

					OnFocused( true );
					
					if ( items.Count > 1 )
					{
						indexTransition.Show();
						// One-based: the first of 4 items shows "1/4".
						indexLabel.text = string.Format( "{0}/{1}", currentNewsItemIndex + 1, items.Count );
					}
					else
					{
						indexTransition.Hide();
					}
				}
				break;

			case State.NewsItemVisible:
				// Saved once the item is fully shown, so the viewed flag set on entry is kept.
				SaveGameManager.Save();
				break;

			case State.HidingNewsItem:
				{
					// Leaves toward the opposite side of the one the next item enters from; with
					// direction 0 it goes to world origin.
					Vector3 targetPos = m_nextTransitionDir == -1 ? nextNode.position : ( m_nextTransitionDir == 1 ? previousNode.position : Vector3.zero );
					Go.killAllTweensWithTarget( newsItemContainer );
					Go.to( newsItemContainer, newsItemHideDuration, new GoTweenConfig().position( targetPos ).setEaseType( newsItemHideEaseType ) );

					nextButtonTransition.Hide();
					previousButtonTransition.Hide();
				}
				break;

			case State.NoNews:
				noNewsTransition.Show();
				break;

			case State.Error:
				errorTransition.Show();
				break;
		}
	}

	private void OnStateExited( State state, State nextState )
	{
		switch ( state )
		{
			case State.LoadingNews:
				loadingTransition.Hide();
				break;

			case State.NoNews:
				noNewsTransition.Hide();
				break;

			case State.Error:
				errorTransition.Hide();
				break;
		}
	}

	private void OnStateUpdated( State state, float stateRealTime, float stateGameTime )
	{
		switch ( state )
		{
			case State.LoadingNews:
				// Both a finished load and minLoadDuration of real time are needed, so a fast
				// response still shows the loading animation.
				if ( m_hasLoaded && stateRealTime > minLoadDuration ) // minimum loading time so the loading animation can play
				{
					SetupNewsItem();
				}
				break;

			case State.ShowingNewsItem:
				if ( stateRealTime >= newsItemShowDuration )
				{
					m_stateMachine.SetState( State.NewsItemVisible );
				}
				break;

			case State.HidingNewsItem:
				// Real time is used, so the hand-off follows the tween duration even when the game
				// is paused.
				if ( stateRealTime >= newsItemHideDuration )
				{
					ShowNextNewsItem();
				}
				break;
		}
	}
}
