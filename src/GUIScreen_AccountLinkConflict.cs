using UnityEngine;

/// <summary>
/// account link conflict popup
/// </summary>
public class GUIScreen_AccountLinkConflict : GUIScreen {

	[Header("Main window")]
	public GUITransition	mainTransition;
	public GUITransition	mainTransition2;
	public UISprite			accountIconSprite;
	public UILabel			accountPlayerNameLabel;
	public GUIButton		dontLinkButton;
	public GUILinkConflictPlayer	player;
	public GUILinkConflictPlayer	otherPlayer;

	[Header("Confirm link account")]
	public GUITransition	confirmLinkAccountTransition;
	public GUIButton		confirmLinkAccountButton;
	public GUIButton		cancelLinkAccountButton;

	[Header("Confirm switch profile")]
	public GUITransition	confirmSwitchProfileTransition;
	public GUIButton		confirmSwitchProfileButton;
	public GUIButton		cancelSwitchProfileButton;
	
	[Header("Loading window")]
	public GUITransition	loadingTransition;
	
	//================================================================================
	// Properties
	//================================================================================
	
	/// <summary>
	/// Should we show the screen?
	/// </summary>
	public bool ShouldShow {
		get {
			// Reads the task afresh on every call instead of using the cached field, so it can be
			// checked before the screen opens.
			OnlineTask_LinkAccount linkAccountTask = OnlineManager.Instance.CurrentTask as OnlineTask_LinkAccount;
			return linkAccountTask != null && linkAccountTask.HasConflict;
		}
	}

	//================================================================================
	// Instance variables
	//================================================================================
	
	private OnlineTask_LinkAccount m_linkAccountTask;

	//================================================================================
	// Public functions
	//================================================================================

	public override void OnOpening() {
		base.OnOpening();

		// cache link account task
		m_linkAccountTask = OnlineManager.Instance.CurrentTask as OnlineTask_LinkAccount;
		// OnClosing removes these two handlers again, so each opening adds only one pair to the
		// task object.
		m_linkAccountTask.Restarted += OnLinkAccountTaskResetted;
		m_linkAccountTask.Finished += OnLinkAccountTaskFinished;

		
		//set the account icon and username and player data
		accountIconSprite.spriteName			= m_linkAccountTask.Account.iconName;
		accountPlayerNameLabel.text				= m_linkAccountTask.Account.AccountName;
		player.Setup(m_linkAccountTask.CurrentConflictPlayer, m_linkAccountTask.Account);
		otherPlayer.Setup(m_linkAccountTask.OtherConflictPlayer, m_linkAccountTask.Account);
		
		// bind button callbacks
		dontLinkButton.Clicked						+= OnDontLinkButtonClicked;
		player.button.Clicked						+= OnCurrentPlayerButtonClicked;
		otherPlayer.button.Clicked					+= OnOtherPlayerButtonClicked;
		confirmLinkAccountButton.Clicked			+= OnConfirmLinkAccountButtonClicked;
		cancelLinkAccountButton.Clicked				+= OnCancelLinkAccountButtonClicked;
		confirmSwitchProfileButton.Clicked			+= OnConfirmSwitchProfileButtonClicked;
		cancelSwitchProfileButton.Clicked			+= OnCancelSwitchProfileButtonClicked;

		// show initial window
		mainTransition.Show();
		mainTransition2.Show();
	}

	public override void OnClosing() {
		base.OnClosing();
		
		// clear button callbacks
		dontLinkButton.Clicked						-= OnDontLinkButtonClicked;
		player.button.Clicked						-= OnCurrentPlayerButtonClicked;
		otherPlayer.button.Clicked					-= OnOtherPlayerButtonClicked;
		confirmLinkAccountButton.Clicked			-= OnConfirmLinkAccountButtonClicked;
		cancelLinkAccountButton.Clicked				-= OnCancelLinkAccountButtonClicked;
		confirmSwitchProfileButton.Clicked			-= OnConfirmSwitchProfileButtonClicked;
		cancelSwitchProfileButton.Clicked			-= OnCancelSwitchProfileButtonClicked;

		// clear task callbacks
		m_linkAccountTask.Restarted -= OnLinkAccountTaskResetted;
		m_linkAccountTask.Finished -= OnLinkAccountTaskFinished;
	
		// abort if the conflict is left unresolved 
		if(m_linkAccountTask.CurrentConflictResolution == OnlineTask_LinkAccount.ConflictResolution.Unresolved) {
			// Closing the popup by any route, including the back button, must not leave the task
			// waiting; an unresolved conflict is turned into an abort here.
			m_linkAccountTask.ResolveConflict(OnlineTask_LinkAccount.ConflictResolution.Abort);
		}
	}

	//================================================================================
	// Private functions
	//================================================================================
	
	private void OnDontLinkButtonClicked(GUIButton button) {
		// The IsShowing guard drops clicks that arrive while the main window is hidden behind a
		// confirm or loading window.
		if(mainTransition.IsShowing) {
			// abort 
			m_linkAccountTask.ResolveConflict(OnlineTask_LinkAccount.ConflictResolution.Abort);
			
			// close popup
			GUIScreenManager.PopScreen();
		}
	}
	
	private void OnCurrentPlayerButtonClicked(GUIButton button) {
		if(mainTransition.IsShowing) {
			// hide window
			mainTransition.Hide();
			mainTransition2.Hide();

			// show confirm window
			confirmLinkAccountTransition.Show();
		}
	}
	
	private void OnConfirmLinkAccountButtonClicked(GUIButton button) {
		if(confirmLinkAccountTransition.IsShowing) {
			// set chosen player
			m_linkAccountTask.ResolveConflict(OnlineTask_LinkAccount.ConflictResolution.CurrentPlayer);

			// hide window
			confirmLinkAccountTransition.Hide();

			// show loading window
			loadingTransition.Show();
		}
	}
	
	private void OnCancelLinkAccountButtonClicked(GUIButton button) {
		if(confirmLinkAccountTransition.IsShowing) {
			// hide confirm window
			confirmLinkAccountTransition.Hide();
			
			// show main window
			mainTransition.Show();
			mainTransition2.Show();
		}
	}
	
	private void OnOtherPlayerButtonClicked(GUIButton button) {
		if(mainTransition.IsShowing) {
			// hide window
			mainTransition.Hide();
			mainTransition2.Hide();
			
			// show confirm window
			confirmSwitchProfileTransition.Show();
		}
	}
	
	private void OnConfirmSwitchProfileButtonClicked(GUIButton button) {
		if(confirmSwitchProfileTransition.IsShowing) {
			// set chosen player
			m_linkAccountTask.ResolveConflict(OnlineTask_LinkAccount.ConflictResolution.OtherPlayer);
			
			// hide window
			confirmSwitchProfileTransition.Hide();

			// show loading window
			loadingTransition.Show();
		}
	}
	
	private void OnCancelSwitchProfileButtonClicked(GUIButton button) {
		if(confirmSwitchProfileTransition.IsShowing) {
			// hide confirm window
			confirmSwitchProfileTransition.Hide();
			
			// show main window
			mainTransition.Show();
			mainTransition2.Show();
		}
	}
	
	//================================================================================
	// Event Handlers
	//================================================================================
	private void OnLinkAccountTaskResetted(OnlineTask task) {
		// hide loading dialogue
		confirmLinkAccountTransition.Hide();
		confirmSwitchProfileTransition.Hide();
		loadingTransition.Hide();
		
		// show main window
		mainTransition.Show();
		mainTransition2.Show();
	}
	
	private void OnLinkAccountTaskFinished(OnlineTask task) {
		// close popup
		if(!IsTransitioning) {
			GUIScreenManager.PopScreen();
		}
	}
}
