using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GUI layer used for handling gift related logic at the hub.
/// </summary>
public class GUIScreen_HubGift : GUIScreen
{
	#region Public/Protected: Inspector
	[Header("Ad Prompt")]

	/// <summary>
	/// The transition used for showing the ad prompt.
	/// </summary>
	public GUITransition adPromptTransition;

	/// <summary>
	/// The button used for watching a video ad.
	/// </summary>
	public GUIButton watchVideoButton;

	/// <summary>
	/// The button used for playing an playable ad.
	/// </summary>
	public GUIButton playGameButton;

	/// <summary>
	/// The vertical offset of the buttons when both are present.
	/// </summary>
	public int buttonOffset = -335;

	/// <summary>
	/// The base node for the buttons when both are present.
	/// </summary>
	public Transform buttonBaseNode;

	/// <summary>
	/// The window background for the prompt.
	/// </summary>
	public UITexture window;

	/// <summary>
	/// The height of the window when showing a single button.
	/// </summary>
	public int windowBaseHeight = 458;

	/// <summary>
	/// The height of the window when showing both buttons.
	/// </summary>
	public int windowButtonHeightOffset = 328;

	/// <summary>
	/// The transition for the back button.
	/// </summary>
	public GUITransition backButtonTransition;

	/// <summary>
	/// Messages for the prompt.
	/// </summary>
	public CommentMessageBag promptComments;

	[Header("Camera")]

	/// <summary>
	/// Camera settings for use when interacting with the hub.
	/// </summary>
	public CameraTargetSettings cameraTargetSettings;

	/// <summary>
	/// The easing type to use when interpolating between camera target settings.
	/// </summary>
	public GoEaseType cameraEaseType = GoEaseType.CubicOut;

	/// <summary>
	/// The easing duration in seconds to use when interpolating between camera target settings.
	/// </summary>
	public float cameraEaseDuration = 0.5f;
	#endregion

	#region Public: Types
	#endregion

	#region Public: Methods
	/// <summary>
	/// Skips (for one-off instances) the Ad prompt.
	/// </summary>
	public void SkipPrompt() { m_skipPrompt = true; }

	/// <summary>
	/// Sets the Ad zone ID to use for showing the relevant Ad.
	/// </summary>
	/// <param name="zoneId">
	/// The Ad zone ID to use.
	/// </param>
	public void SetZoneId(string zoneId) { m_zoneId = zoneId; }

	/// <summary>
	/// Sets a specific reward to use for this instance.
	/// </summary>
	/// <param name="reward">
	/// The Reward to use.
	/// </param>
	/// <param name="transactionId">
	/// The Transaction ID to use.
	/// </param>
	public void SetFreeReward(Reward reward, string transactionId) { m_freeReward = reward; m_freeRewardTransactionId = transactionId; }

	/// <summary>
	/// Sets an collection to use for this instance.
	/// </summary>
	/// <param name="collection">
	/// The collection to use.
	/// </param>
	public void ShowCollection(Item_Collection collection)
	{
		// The collection must be set before pushing, because OnOpening reads it to choose the
		// collection flow over the ad prompt.
		m_collection = collection;
		GUIScreenManager.PushScreen(this);
	}

	/// <summary>
	/// Whether there are pending rewards.
	/// </summary>
	/// <returns>
	/// <c>true</c> if there are pending rewards; otherwise, <c>false</c>.
	/// </returns>
	public bool HasPendingRewards() { return SaveGameManager.HasPendingRewards(); }

	/// <summary>
	/// Shows pending rewards for the user.
	/// </summary>
	public void ShowPendingRewards()
	{
		// Nothing is queued while the screen manager is blocked, so a later call can collect the
		// same pending rewards again.
		if(GUIScreenManager.IsBlocked)
			return;

		// Should have some pending rewards
		if(!SaveGameManager.HasPendingRewards())
			return;

		// Loop through and build a list of pending rewards
		var items = SaveGameManager.GetPendingRewards();
		// The index only advances when an entry is kept, because removing an invalid entry from
		// the save shifts the next one into slot i; this assumes GetPendingRewards returns the
		// live list that RemovePendingReward shrinks.
		for(int i=0; i<items.Count; )
		{
			// Find reward
			var item = items[i];
			var reward = GiftManager.Instance.FindReward(item.itemName, item.itemCount);

			// Invalid reward, remove the pending reward
			// so we don't stay stuck on another screen
			if(!reward)
			{
				// Dropping a reward that cannot be resolved keeps it from blocking every later
				// call, since it would otherwise be found again each time.
				SaveGameManager.RemovePendingReward(item.transactionId);
				continue;
			}

			// Add to queue
			m_pendingRewards.Add(new PendingReward(){reward = reward, transactionId = item.transactionId, reason = item.reason});
			++i;
		}

		// Got some pending rewards, so lets go to the shop
		if(m_pendingRewards.Count > 0)
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(this, "shop");
	}
	#endregion

	#region GUIScreen Overrides
	/// <summary>
	/// Gets a value indicating whether the camera should look at the UI camera.
	/// </summary>
	/// <value><c>true</c> if should look at UI camera; otherwise, <c>false</c>.</value>
	public override bool ShouldLookAtUICamera { get { return true; } }

	/// <summary>
	/// Called when it is time to update the target of the camera (if this instance controls the camera).
	/// </summary>
	/// <param name="deltaTime">
	/// Amount of game time that has passed since the last frame.
	/// </param>
	/// <param name="elapsedTime">
	/// Amount of real time that has passed since the last frame.
	/// </param>
	/// <param name="initialTarget">
	/// Initial target settings of the camera.
	/// </param>
	/// <param name="currentTarget">
	/// Current (changed) settings of the camera to apply.
	/// </param>
	/// <returns>Whether this screen changed the camera target settings.</returns>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		// Skip camera if this screen is displaying for a one-off (free prize)
		if(!GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_Rank>()))
			return false;
		// The camera only moves when both the rank and hub screens are on the stack; a one-off
		// gift shown elsewhere leaves the camera alone.
		if(!GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_Hub>()))
			return false;

		// Change the camera
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		// The duration is clamped to at least 0.1 seconds so a zero or negative inspector value
		// cannot produce an instant or invalid ease.
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
		return true;
	}
	#endregion

	#region Private: Methods
	/// <summary>
	/// Handler for when a button is clicked
	/// </summary>
	/// <param name="button">
	/// Button instance.
	/// </param>
	private void OnButtonClicked(GUIButton button)
	{
		// Setting this ends the wait loop in DoShowPrompt; the clicked button also decides the ad
		// type shown.
		m_selectedAdButton = button;
	}

	/// <summary>
	/// Handler for when we finish giving out gifts.
	/// </summary>
	/// <param name="success">Whether it was successful.</param>
	private void OnFinishedGifting(bool success)
	{
		// OnUpdate polls this flag to close the screen or load a queued mission, so it must be set
		// only after gifting ends.
		m_hasFinishedGifting = true;
		// The queue is cleared here so the next opening does not claim the same pending rewards
		// twice.
		m_pendingRewards.Clear();
	}

	/// <summary>
	/// Processes the logic before showing the prompt.
	/// </summary>
	/// <returns>
	/// The prompt.
	/// </returns>
	IEnumerator DoShowPrompt()
	{
		// Should we skip the prompt?
		if(!m_skipPrompt)
		{
			// Show the prompt
			adPromptTransition.Show();
			backButtonTransition.Show();

			// Determine what ad we can show
			bool canWatchVideo = AdManager.CanShowAd(m_zoneId, AdType.Video);
			// With neither ad type available no button is shown, and the wait below only ends if a
			// button is clicked.
			bool canPlayGame = AdManager.CanShowAd(m_zoneId, AdType.Playable);
			if(canWatchVideo)
			{
				// Move watch ad over
				watchVideoButton.transform.localPosition = buttonBaseNode.localPosition;
				// With both buttons the play button sits buttonOffset below the video button; with
				// the default of -335 it is 335 units lower.
				if(canPlayGame)
				{
					// And move play game under it
					playGameButton.transform.localPosition = buttonBaseNode.localPosition + new Vector3(0, buttonOffset);
				}
			}
			else if(canPlayGame)
			{
				// Only got playable, so position that
				playGameButton.transform.localPosition = buttonBaseNode.localPosition;
			}

			// Enable relevant buttons
			watchVideoButton.gameObject.SetActive(canWatchVideo);
			// Visibility is set after positioning, so a button that cannot be shown keeps its old
			// position but stays hidden.
			playGameButton.gameObject.SetActive(canPlayGame);

			// Determine if we need to extra the background size
			window.height = canWatchVideo && canPlayGame ? windowBaseHeight + windowButtonHeightOffset : windowBaseHeight;
	
			// Wait until a button is clicked
			m_selectedAdButton = null;
			// m_selectedAdButton is cleared just before waiting, so a click left over from an
			// earlier prompt cannot skip the wait.
			while(!m_selectedAdButton)
				yield return 0;

			// Hide the prompt
			adPromptTransition.Hide();
			backButtonTransition.Hide();
			// The half second wait lets the hide transitions play before the ad takes over.
			yield return new WaitForSeconds(0.5f);
		}

		// Get the ad type
		var adType = m_selectedAdButton == watchVideoButton ? AdType.Video : AdType.Playable;

		// Show the ad
		GiftManager.Instance.ShowAdForGift(m_zoneId, adType, OnFinishedGifting);
	}
	#endregion

	#region GUIScreen Overrides
	/// <summary>
	/// Called when the back button has been triggered.
	/// </summary>
	public override bool OnBack()
	{
		// Only handle when prompt is showing
		if(backButtonTransition.IsShowing)
			return GUIScreenManager.PopScreen();
		// While the prompt is hidden, such as during gifting, back is not handled here and is left
		// to the caller.
		return false;
	}

	/// <summary>
	/// Called when the screen begins opening.
	/// </summary>
	public override void OnOpening()
	{
		// Reset flags
		base.OnOpening();
		// The flag is reset before the branches below so a stale true from an earlier opening
		// cannot close the screen at once.
		m_hasFinishedGifting = false;

		// Got a specific reward from a CP?
		if(m_freeReward)
			GiftManager.Instance.ClaimReward(m_freeReward, m_freeRewardTransactionId, string.Empty, OnFinishedGifting);

		// Are there any pending rewards to handle?
		else if(m_pendingRewards.Count > 0)
			GiftManager.Instance.ClaimPendingRewards(m_pendingRewards, OnFinishedGifting);

		else if(m_collection)
		{
			// Iterate over the collection to see if it has a mission in it
			foreach(var item in m_collection.items)
			{
				// If the collection holds more than one mission, the last one found is loaded.
				if(item as Mission)
				{
					m_queuedMissionToLoad = item as Mission;
				}
			}

			// Show collection
			GiftManager.Instance.ShowCollection(m_collection, OnFinishedGifting);
		}

		// Otherwise, start prompt flow
		else StartCoroutine(DoShowPrompt());
	}

	/// <summary>
	/// Called when the screen has finished opening.
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();

		// Speak if we're showing the prompt
		if(adPromptTransition.IsShowing)
			promptComments.Speak();
	}

	/// <summary>
	/// Called when the screen begins closing.
	/// </summary>
	public override void OnClosing()
	{
		base.OnClosing();
		GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();
		// All one-off inputs are cleared on close so the next opening falls back to the ad prompt
		// unless set again.
		m_skipPrompt = false;
		m_zoneId = null;
		m_freeReward = null;
		m_collection = null;
		m_queuedMissionToLoad = null;
		// Stopping coroutines here also ends a prompt that is still waiting for a click.
		StopAllCoroutines();	// In case we leave the screen before we fully enter it
	}

	/// <summary>
	/// Called when the screen needs to be updated.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
	
		// Finished processing, so close the screen
		if(m_hasFinishedGifting && !IsTransitioning)
		{
			// Loading a queued mission replaces popping the screen, so this branch leaves the
			// screen change to the mission manager.
			if(m_queuedMissionToLoad)
				MissionManager.Instance.SelectMainMission(m_queuedMissionToLoad);
			else GUIScreenManager.PopScreen();
		}
	}
	#endregion

	#region Unity
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		// Pass off to base
		base.Awake();

		// Bind to buttons
		watchVideoButton.Clicked += OnButtonClicked;
		// Both buttons share one handler; DoShowPrompt compares the clicked button against
		// watchVideoButton to pick the ad type.
		playGameButton.Clicked += OnButtonClicked;
	}
	#endregion

	#region Private: Members
	// Flags
	private bool m_skipPrompt, m_hasFinishedGifting;

	// Descriptors
	private GUIButton m_selectedAdButton;
	/// <summary>
	/// A null zone ID after closing means SetZoneId must be called again before the next prompt.
	/// </summary>
	private string m_zoneId;

	// Prize tracker (one-off)
	private Reward m_freeReward;
	/// <summary>
	/// This transaction ID is passed with m_freeReward when it is claimed, and it is not reset on
	/// close.
	/// </summary>
	private string m_freeRewardTransactionId;

	// Collection to work with
	private Item_Collection m_collection;
	/// <summary>
	/// This is set only from a collection and cleared on close, so it never carries over to another
	/// opening.
	/// </summary>
	private Mission m_queuedMissionToLoad;

	// Pending rewards
	private List<PendingReward> m_pendingRewards = new List<PendingReward>();
	#endregion
}
