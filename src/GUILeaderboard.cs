using UnityEngine;
using I2.Loc;

public class GUILeaderboard : MonoBehaviour
{
	[Header("Content")]
	public GUIElementList entryList;
	public GameObject noEntriesObject;
	public GUITransition loadingTransition;
	public GameObject errorObject;
	public GameObject noFriendsObject;
	public UILabel errorLabel;
	public string errorLabelText = "ERROR_CODE";
	public UIScrollView scrollPanel;
	public GUIAutoScroll autoScroll;
	public Collider scrollCollider;
	public float scrollPanelFadeInDuration = 0.5f;
	public GoEaseType scrollPanelFadeEaseType = GoEaseType.QuadOut;

	[Header("Scope")]
	public GUIButton localScopeButton;
	public GUIButton friendsScopeButton;
	public GUIButton globalScopeButton;

	[Header("Online Account")]
	public GUITransition onlineAccountTransition;
	public GUIButton onlineAccountButton;
	public UISprite onlineAccountSprite;

	[Header("My Score")]
	public GameObject myScoreRoot;

	public UILabel myScoreLabel;
	public Vector3 myScoreRootOffset = (Vector2)new Vector2(0.0f, 58.0f);
	public UISprite myDifficultySprite;
	public UILabel myRankLabel;
	public UISprite myIconSprite;
	public UILabel myNameLabel;

	public string hardDifficultySpriteName = "gui_icon_hard";

	public LeaderboardGroup LeaderboardGroup { get { return m_leaderboardGroup; } }
	public LeaderboardScope LeaderboardScope { get { return m_leaderboardScope; } }

	private LeaderboardGroup m_leaderboardGroup;
	private LeaderboardScope m_leaderboardScope;
	private ILeaderboardEntry m_recentEntry;
	private OnlineAccount m_onlineAccount;

	public void Setup(LeaderboardGroup leaderboardGroup, LeaderboardScope scope, ILeaderboardEntry recentEntry)
	{
		// Setup can be called again with a different group, so the old group's handlers are
		// removed before the group reference changes.
		UnhookEvents();

		m_leaderboardGroup = leaderboardGroup;
		m_recentEntry = recentEntry;

		// Setup online account button
		m_onlineAccount = OnlineAccount.Instances.Find(a => { return a.CanShowLeaderboard(leaderboardGroup.MissionId); });

		onlineAccountTransition.SetVisible(m_onlineAccount != null, true);
		onlineAccountButton.gameObject.SetActive(m_onlineAccount != null);

		if (m_onlineAccount != null)
		{
			onlineAccountSprite.spriteName = m_onlineAccount.iconName;
		}

		HookEvents();

		SetScope(scope);
	}

	private void SetScope(LeaderboardScope scope)
	{
		m_leaderboardScope = scope;
		
		localScopeButton.IsSelected = scope == LeaderboardScope.Local;
		friendsScopeButton.IsSelected = scope == LeaderboardScope.Friends;
		globalScopeButton.IsSelected = scope == LeaderboardScope.Global;

		// The panel is hidden and the overlays cleared until the matching load event calls
		// UpdateEntries.
		scrollPanel.panel.alpha = 0.0f;
		Go.killAllTweensWithTarget(scrollPanel.panel);
		errorObject.SetActive(false);
		noEntriesObject.SetActive(false);
		noFriendsObject.SetActive(false);
		myScoreRoot.SetActive(false);
		loadingTransition.Show();

		// Results arrive through the Loaded events, and each handler ignores results for any scope
		// other than the current one, so a late reply from a scope the player has left is dropped.
		m_leaderboardGroup.LoadLeaderboard(m_leaderboardScope);
	}

	private void UpdateEntries(ILeaderboard leaderboard, OnlineClient.Result loadResult)
	{
		loadingTransition.SnapHide();
		scrollCollider.enabled = false;
		scrollPanel.ResetPosition();
		entryList.ClearElements();

		// Overlays are checked in order: error first, then empty, then no friends; only one is
		// shown and the list stays empty in each case.
		if (loadResult != OnlineClient.Result.OK)
		{
			errorObject.SetActive(true);

			string errorStr = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(loadResult));
			GUIUtils.SetTerm(errorLabel, errorLabelText, errorStr);

			loadingTransition.SnapHide();
			noEntriesObject.SetActive(false);
		}
		else if (leaderboard.EntryCount == 0)
		{
			noEntriesObject.SetActive(true);
		}
		else if (m_leaderboardScope == LeaderboardScope.Friends && OnlineManager.Instance.FriendPlayers.Count == 0)
		{
			noFriendsObject.SetActive(true);
		}
		else
		{
			string lastPlayerId = OnlineManager.Instance.LastPlayerId;
			int myScoreIndex = -1;

			int placeIndex = 1;

			for (int i = 0; i < leaderboard.EntryCount; ++i)
			{
				GUIElement_CommonLeaderboardEntry leaderboardEntry = entryList.AddElement<GUIElement_CommonLeaderboardEntry>();
				ILeaderboardEntry entry = leaderboard.GetEntry(i);

				// Set up leaderboard entry data
				bool isLocalPlayer = false;
				string entryPlayerName = entry.PlayerName;

				// Online scopes identify the local player by id and show the current profile name;
				// the local scope matches the recent run by score and name, or without a recent
				// run takes the first save-game entry.
				if (m_leaderboardScope != LeaderboardScope.Local)
				{
					//
					//	Update local player name
					//
					if (entry.PlayerId == lastPlayerId)
					{
						entryPlayerName = OnlineManager.Instance.PlayerName;
						if (string.IsNullOrEmpty(entryPlayerName))
						{
							entryPlayerName = SaveGameManager.LocalPlayerName;
						}
					}

					if (entry.PlayerId == lastPlayerId)
					{
						isLocalPlayer = true;
						myScoreIndex = i;
					}
				}
				else
				{
					if (m_recentEntry != null)
					{
						if (m_recentEntry.Category == LeaderboardEntryCategory.SaveGame && entry.Score == m_recentEntry.Score && entry.PlayerName == m_recentEntry.PlayerName)
						{
							isLocalPlayer = true;
							myScoreIndex = i;
						}
					}
					else if (myScoreIndex == -1 && entry.Category == LeaderboardEntryCategory.SaveGame)
					{
						isLocalPlayer = true;
						myScoreIndex = i;
					}
				}

				// Set backup avatar if player has no online name
				if (string.IsNullOrEmpty(entryPlayerName))
				{
					ItemSet avatarItemSet = ItemManager.Instance.GetItemSet("costume");

					Item avatarItem = avatarItemSet.DefaultItem;
					if (!string.IsNullOrEmpty(entry.IconName))
					{
						Item itemIcon = ListUtils.Find(avatarItemSet.items, a => { return a.iconName == entry.IconName; });

						if (itemIcon != null)
						{
							avatarItem = itemIcon;
						}
					}

                    entryPlayerName = GUIUtils.GetTermTranslation(avatarItem.displayName);
                }

                // Show entry with data
				leaderboardEntry.Setup(placeIndex++, entry, leaderboard.Units, entryPlayerName, isLocalPlayer);
			}

			entryList.UpdateElementPositions();
			
			scrollCollider.enabled = true;
			scrollPanel.ResetPosition();
			autoScroll.ResetDelay();

			if (myScoreIndex >= 0)
			{
				// The scroll offset moves the player's row into view; for example, index 4 scrolls
				// by 3.5 element offsets before bounds restrict it.
				Vector3 offset = -entryList.elementOffset * myScoreIndex + entryList.elementOffset / 2.0f;
				scrollPanel.MoveRelative(offset);
			}

			scrollPanel.RestrictWithinBounds(true);

			scrollPanel.panel.alpha = 0.0f;
			Go.to(scrollPanel.panel, scrollPanelFadeInDuration, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(scrollPanelFadeEaseType));
		}
	}

	private void ShowMyScore(int myScore, int myRank, Difficulty myDifficulty)
	{
		// The player's own row is placed just past the last listed entry.
		float scrollPanelHeight = entryList.elementOffset.y * entryList.ElementCount;

		myScoreRoot.transform.localPosition = new Vector3(0.0f, entryList.transform.localPosition.y + scrollPanelHeight) + myScoreRootOffset;

		// Fetch player avatar data
		Item avatarItem = ItemManager.Instance.GetItem("avatar", OnlineManager.Instance.PlayerAvatar);
		if (!avatarItem)
		{
			avatarItem = ItemManager.Instance.GetItemSet("avatar").DefaultItem;
		}

		myRankLabel.text = myRank.ToString() + ".";
		myScoreLabel.text = m_leaderboardGroup.Units.FormatScore(myScore);
		myIconSprite.spriteName = avatarItem.iconName;
		myNameLabel.text = !string.IsNullOrEmpty(OnlineManager.Instance.PlayerName) ? OnlineManager.Instance.PlayerName : SaveGameManager.LocalPlayerName;
		
		myScoreRoot.SetActive(true);

		// If difficulty is hard, show hard sprite badge
		if (myDifficulty == Difficulty.Hard)
		{
			myDifficultySprite.enabled = true;
			myDifficultySprite.spriteName = hardDifficultySpriteName;
		}
		else
		{
			myDifficultySprite.enabled = false;
		}

		// Scroll over to entry below current standard entry scores
		Vector3 centerOffset = -entryList.elementOffset * entryList.ElementCount;

		scrollPanel.ResetPosition();
		scrollPanel.MoveRelative(centerOffset);
		scrollPanel.RestrictWithinBounds(true);
	}

	private void OnLocalLeaderboardLoaded(ILeaderboard localLeaderboard)
	{
		if (m_leaderboardScope == LeaderboardScope.Local)
		{
			UpdateEntries(localLeaderboard, OnlineClient.Result.OK);

			// The recent run is pinned below the list with rank EntryCount+1 only when it did not
			// make the top scores.
			bool isRecentInTopScores = false;

			if (m_recentEntry != null)
			{
				for (int i = 0; i < localLeaderboard.EntryCount; ++i)
				{
					ILeaderboardEntry leaderboardEntry = localLeaderboard.GetEntry(i);

					if (leaderboardEntry.Score == m_recentEntry.Score && leaderboardEntry.PlayerName == m_recentEntry.PlayerName)
					{
						isRecentInTopScores = true;
						break;
					}
				}
			}

			if (!isRecentInTopScores && m_recentEntry != null)
			{
				ShowMyScore(m_recentEntry.Score, localLeaderboard.EntryCount + 1, m_recentEntry.Difficulty);
			}
			else
			{
				myScoreRoot.SetActive(false);
			}
		}
	}

	private void OnFriendsLeaderboardLoaded(OnlineLeaderboard onlineLeaderboard, ILeaderboardEntry personalBest, OnlineClient.Result result)
	{
		if (m_leaderboardScope == LeaderboardScope.Friends)
		{
			UpdateEntries(onlineLeaderboard, result);
		}
	}

	private void OnGlobalLeaderboardLoaded(OnlineLeaderboard onlineLeaderboard, ILeaderboardEntry personalBest, int predictedRank, OnlineClient.Result result)
	{
		if (m_leaderboardScope == LeaderboardScope.Global)
		{
			UpdateEntries(onlineLeaderboard, result);

			string playerId = OnlineManager.Instance.LastPlayerId;

			// The personal best is shown separately only when the list loaded, has entries, a
			// predicted rank exists and the player is not already in it.
			if (result == OnlineClient.Result.OK && entryList.ElementCount > 0 && personalBest != null && predictedRank > 0 &&
					onlineLeaderboard.FindEntry(e => { return e.PlayerId == playerId; }) == null)
			{
				ShowMyScore(personalBest.Score, predictedRank, personalBest.Difficulty);
			}
			else
			{
				myScoreRoot.SetActive(false);
			}
		}
	}

	private void OnScopeButtonClicked(GUIButton button)
	{
		if (button == localScopeButton) // Local
		{
			if (m_leaderboardScope != LeaderboardScope.Local)
			{
				SetScope(LeaderboardScope.Local);
			}
		}
		else if (button == friendsScopeButton) // Friends
		{
			if (m_leaderboardScope != LeaderboardScope.Friends)
			{
				SetScope(LeaderboardScope.Friends);
			}
		}
		else if (button == globalScopeButton) // Global
		{
			if (m_leaderboardScope != LeaderboardScope.Global)
			{
				SetScope(LeaderboardScope.Global);
			}
		}
	}

	private void OnOnlineAccountButtonClicked(GUIButton button)
	{
		// The button is active only when an account was found in Setup, so m_onlineAccount is set
		// whenever this can be clicked.
		m_onlineAccount.ShowLeaderboard(m_leaderboardGroup.MissionId);
	}

	private void HookEvents()
	{
		if (m_leaderboardGroup != null)
		{
			m_leaderboardGroup.LocalLeaderboardLoaded += OnLocalLeaderboardLoaded;
			m_leaderboardGroup.FriendsLeaderboardLoaded += OnFriendsLeaderboardLoaded;
			m_leaderboardGroup.GlobalLeaderboardLoaded += OnGlobalLeaderboardLoaded;
		}
	}

	private void UnhookEvents()
	{
		if (m_leaderboardGroup != null)
		{
			m_leaderboardGroup.LocalLeaderboardLoaded -= OnLocalLeaderboardLoaded;
			m_leaderboardGroup.FriendsLeaderboardLoaded -= OnFriendsLeaderboardLoaded;
			m_leaderboardGroup.GlobalLeaderboardLoaded -= OnGlobalLeaderboardLoaded;
		}
	}

	private void Awake()
	{
		localScopeButton.Clicked += OnScopeButtonClicked;
		friendsScopeButton.Clicked += OnScopeButtonClicked;
		globalScopeButton.Clicked += OnScopeButtonClicked;
		onlineAccountButton.Clicked += OnOnlineAccountButtonClicked;
		myRankLabel.text = string.Empty;
	}

	/// <summary>
	/// Events are re-hooked when re-enabled; Setup unhooks first, so handlers are not added twice.
	/// </summary>
	private void OnEnable()
	{
		HookEvents();
	}

	private void OnDisable()
	{
		UnhookEvents();
	}
}
