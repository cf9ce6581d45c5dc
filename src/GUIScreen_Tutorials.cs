using UnityEngine;
using System.Collections.Generic;

public class GUIScreen_Tutorials : GUIScreen 
{

	public const string HasShownIntroKey = "has_shown_intro";

	private enum State
	{
		Opening,
		LoadingPage,
		ShowingPage,
		HidingPage,
		ChoosingLanguage,
		LoadingEquipment,
		ChoosingEquipment,
		HidingEquipment,
		LoadingCostumes,
		ChoosingCostume,
		HidingCostumes,
		ChoosingDifficulty,
		HidingDifficulty,
		ReturningToTitle,
		StartingMission,
	}

	[Header("Page")]
	public Transform pagePivot;
	public GUITouchInteraction pageTouchInteraction;

	public TextureResourceLoader pageTextureLoader;
	public GameObject pageDescriptionObject;
	public UILabel pageDescriptionLabel;
	public Hover pageHover;

	public Transform pageEnterNode;
	public Transform pageShowNode;
	public Transform pageExitNode;
	
	public Sound pageShowSound;
	public Sound pageHideSound;

	public float firstPageShowDelay = 1f;
	public float pageCommentaryDelay = 1f;
	public float pageEnterScale = 0.8f;
	public float pageEnterDuration = 0.35f;
	public GoEaseType pageEnterEaseType = GoEaseType.QuintOut;

	public float pageExitScale = 0.1f;
	public float pageExitDuration = 0.35f;
	public GoEaseType pageExitEaseType = GoEaseType.QuintIn;
	public GoEaseType pageSwipeExitEaseType = GoEaseType.QuintOut;

	public float pageChangeDistance = 600f;
	public float pageChangeSpeed = 2000f;

	[Header("Buttons")]
	public GUITransition nextButtonTransition;
	public GUIButton nextButton;

	public GUITransition prevButtonTransition;
	public GUIButton prevButton;

	public GUITransition continueButtonTransition;
	public GUIButton continueButton;
		
	public GUITransition[] pageButtonTransitions;
	public GUIButton pageButton;
	public UILabel pageButtonLabel;

	[Header("Choose language")]
	public CommentMessage[] chooseLanguageComments;
	public GUITransition chooseLanguageTransition;
	public GUIButton_Language[] languageButtons;

	[Header("Choose equipment")]
	public CommentMessage[] chooseEquipmentComments;
	public GUITransition chooseEquipmentTransition;

	public GUIButton snowboardButton;
	public Item defaultSnowboard;

	public GUIButton skisButton;
	public Item defaultSkis;

	[Header("Choose costume")]
	public CommentMessage[] chooseCostumeComments;
	public GUITransition chooseCostumeTransition;

	public GUIButton maleButton;
	public Item maleCostume;
	public Item maleAvatar;
	public ModelRenderer maleModel;
	public GUIButton femaleButton;
	public Item femaleCostume;
	public Item femaleAvatar;
	public ModelRenderer femaleModel;

	[Header("Choose difficulty")]
	public CommentMessage[] chooseDifficultyComments;
	public GUITransition chooseDifficultyTransition;

	public GUIButton easyButton;
	public GUIButton hardButton;

	[Header("Return to title")]
	public float returnToTitleDuration = 1f;
	public GoEaseType returnToTitleCameraEaseType = GoEaseType.CubicInOut;

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.QuintOut;
	public float cameraEaseDuration = 0.5f;

	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	private List<TutorialManager.PageSet> m_pageSets = new List<TutorialManager.PageSet>();
	private int m_totalPageCount;
	private int m_pageSetIndex;
	private int m_pageIndex;
	private TutorialManager.Page m_currentPage;
	private bool m_hasShownPageCommentary;
	private bool m_wasShowingButtonLink;
	private int m_loadFrameCount;

	public bool HasNewTutorials
	{
		get { return Singleton<TutorialManager>.Instance.HasUnviewedPageSets() || !HasShownIntro; }
	}
	
	public bool HasShownIntro
	{
		get { return SaveGameManager.GetProperty(HasShownIntroKey) == 1; }
		set { SaveGameManager.SetProperty(HasShownIntroKey, value ? 1 : 0); }
	}

	public override bool ShouldLookAtUICamera
	{
		get { return true; }
	}

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime,
	                                        CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.EaseToSettings(cameraTargetSettings,
		                             cameraEaseType,
		                             elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));

		// While returning to the title, this second ease starts from the tutorial framing and runs
		// on the state's own clock, so it begins at the moment of entering ReturningToTitle.
		if (m_stateMachine.State == State.ReturningToTitle)
		{
			currentTarget.EaseToSettings(GUIScreen.Get<GUIScreen_Title>().cameraTargetSettings,
			                             returnToTitleCameraEaseType,
			                             m_stateMachine.StateRealTime,
			                             returnToTitleDuration);
		}

		return true;
	}

	private void ShowPageSets(List<TutorialManager.PageSet> pageSets)
	{
		m_pageSets.Clear();
		m_pageSetIndex = 0;
		// Starts at -1 because ShowNextPage pre-increments, so the first call lands on page 0 of
		// set 0.
		m_pageIndex = -1;
		m_pageSets.AddRange(pageSets);
		pageSets.ForEach(delegate(TutorialManager.PageSet pageSet)
		                 {
							// Adds to the running total without clearing it; it is only reset to 0
							// in OnClosing, so two calls in one opening would double-count.
							m_totalPageCount += pageSet.pages.Length;
						});
	}

	private void ShowNextPage()
	{
		m_currentPage = null;
		++m_pageIndex;
		if (m_pageSetIndex < m_pageSets.Count)
		{
			if (m_pageIndex < m_pageSets[m_pageSetIndex].pages.Length)
			{
				m_currentPage = m_pageSets[m_pageSetIndex].pages[m_pageIndex];
			}
			else
			{
				// Moving past the end of a set steps to the next set's first page. If that set has
				// no pages, m_currentPage stays null and the run is treated as finished, even if
				// later sets have pages.
				if (++m_pageSetIndex < m_pageSets.Count)
				{
					m_pageIndex = 0;
					if (m_pageIndex < m_pageSets[m_pageSetIndex].pages.Length)
					{
						m_currentPage = m_pageSets[m_pageSetIndex].pages[m_pageIndex];
					}
				}
			}
		}
		
		if (m_currentPage != null)
		{
			LoadPage(pageEnterNode.position, pageEnterScale, false);
		}
		else
		{
			// Reaching the end marks every set in the run as viewed, so pages seen only by swiping
			// back and forth count as viewed only once the player goes past the last page.
			foreach (TutorialManager.PageSet pageSet in m_pageSets)
			{
				Singleton<TutorialManager>.Instance.MarkPageSetViewed(pageSet);
			}
			
			// On the first run, the page run leads into the costume, equipment and difficulty
			// choices. Otherwise it goes straight back to the title.
			if (!HasShownIntro)
			{
				LoadCostumes();
			}
			else
			{
				m_stateMachine.SetState(State.ReturningToTitle);
			}
		}
	}

	private void ShowPreviousPage()
	{
		// Already on the first page of the first set, so there is nothing earlier to go to.
		if (m_pageSetIndex == 0 && m_pageIndex == 0)
		{
			return;
		}

		m_currentPage = null;
		// After the last page, ShowNextPage leaves m_pageSetIndex equal to the set count. Stepping
		// back from there returns to the last page of the last set, not to an index inside a
		// missing set.
		if (m_pageSetIndex >= m_pageSets.Count)
		{// Continue button
			--m_pageSetIndex;
			m_pageIndex = m_pageSets[m_pageSetIndex].pages.Length - 1;
		}
		else
		{
			--m_pageIndex;
		}

		if (m_pageIndex >= 0)
		{
			m_currentPage = m_pageSets[m_pageSetIndex].pages[m_pageIndex];
		}
		else
		{
			// Stepping back past page 0 moves to the last page of the previous set. This assumes
			// that set has at least one page.
			--m_pageSetIndex;
			m_pageIndex = m_pageSets[m_pageSetIndex].pages.Length - 1;
			m_currentPage = m_pageSets[m_pageSetIndex].pages[m_pageIndex];
		}
		
		// Going back brings the page in from the exit node, the opposite side from forward paging,
		// and skips the commentary that was already heard.
		LoadPage(pageExitNode.position, pageExitScale, true);
	}
	
	private void LoadPage(Vector3 position, float scale, bool skipPageCommentary)
	{
		pageTextureLoader.TextureName = m_currentPage.textureName;
		if (!string.IsNullOrEmpty(m_currentPage.Description))
		{
			GUIUtils.SetTerm(pageDescriptionLabel, m_currentPage.Description);
			pageDescriptionObject.SetActive(true);
		}
		else
		{
			pageDescriptionObject.SetActive(false);
		}

		if (m_currentPage.buttonAction != TutorialButtonAction.None)
		{
			GUITransitionUtils.ShowAll(pageButtonTransitions);
			GUIUtils.SetTerm(pageButtonLabel, m_currentPage.buttonText);
		}
		else
		{
			GUITransitionUtils.HideAll(pageButtonTransitions);
		}
		
		pagePivot.gameObject.SetActive(true);
		pagePivot.position = position;
		pagePivot.localScale = Vector3.one * scale;
		// Setting the flag up front stops UpdateShowingPage from playing commentary again for
		// pages reached by going back.
		m_hasShownPageCommentary = skipPageCommentary;
		m_loadFrameCount = 0;
		m_stateMachine.SetState(State.LoadingPage);
	}

	private void UpdateLoadingPage()
	{
		// Waits one frame after LoadPage before tweening in, so the new texture and label settle
		// before the page moves. The counter is reset to 0 in LoadPage, so the tween starts on the
		// second update.
		if (++m_loadFrameCount > 1)
		{
			Go.killAllTweensWithTarget(pagePivot);
			Go.to(pagePivot, pageEnterDuration, new GoTweenConfig()
			      .position(pageShowNode.position)
			      .scale(1f)
			      .setEaseType(pageEnterEaseType)
			      .onComplete(OnShowPageComplete));

			SoundManager.Instance.PlaySound(pageShowSound, SoundGroup.World);

			// The last page of the last set gets Continue instead of Next; the clamp with >= also
			// covers a set index that has run past the end.
			if (m_pageSetIndex >= m_pageSets.Count - 1 &&
			    m_pageIndex >= m_pageSets[m_pageSetIndex].pages.Length - 1)
			{
				continueButtonTransition.Show();
			}
			else
			{
				nextButtonTransition.Show();
			}
			
			if (m_pageIndex > 0 || m_pageSetIndex > 0)
			{
				if (HasShownIntro)
				{
					prevButtonTransition.Show();
				}
			}
			
			m_stateMachine.SetState(State.ShowingPage);
		}
	}

	private void OnShowPageComplete(AbstractGoTween tween)
	{
		pageTouchInteraction.Reset();
	}

	private void UpdateShowingPage(float time)
	{
		if (!m_hasShownPageCommentary && time >= pageCommentaryDelay)
		{
			m_hasShownPageCommentary = true;
			CommentManager.Instance.ShowMessages(m_currentPage.commentMessages, true);
		}

		// Dragging and zoom are read only once the enter tween's duration has passed, so touch
		// input doesn't fight the tween.
		if (time >= pageEnterDuration)
		{
			// The idle hover motion is switched off while the finger is down, so it doesn't add to
			// the drag offset.
			pageHover.enabled = !pageTouchInteraction.IsPressed;
			pagePivot.transform.localPosition = pageShowNode.localPosition + new Vector3(pageTouchInteraction.DragX, pageTouchInteraction.DragY);
			pagePivot.transform.localScale = pageShowNode.localScale * pageTouchInteraction.zoom;
			// A swipe left, either dragged past pageChangeDistance or flicked faster than
			// pageChangeSpeed after release, advances the page. With the defaults, a 601 px drag
			// or a release moving at 2001 px/s.
			if (pageTouchInteraction.DragX < -pageChangeDistance ||
			    (!pageTouchInteraction.IsPressed && pageTouchInteraction.DragX.Speed < -pageChangeSpeed))
			{
				HideAndShowNextPage(pageSwipeExitEaseType);
			}
			else if (m_pageSetIndex > 0 || m_pageIndex > 0)
			{
				if (pageTouchInteraction.DragX > pageChangeDistance ||
				    (!pageTouchInteraction.IsPressed && pageTouchInteraction.DragX.Speed > pageChangeSpeed))
				{
					HideAndShowPreviousPage(pageSwipeExitEaseType);
				}
			}
		}
	}
	
	private void OnNextButtonClicked(GUIButton button)
	{
		// Clicks are ignored outside ShowingPage, so a double tap during the exit tween can't skip
		// a page or start a second hide.
		if (m_stateMachine.State == State.ShowingPage)
		{
			HideAndShowNextPage(pageExitEaseType);
		}
	}

	private void OnPrevButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.ShowingPage)
		{
			HideAndShowPreviousPage(pageExitEaseType);
		}
	}
	
	private void OnContinueButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.ShowingPage)
		{
			HideAndShowNextPage(pageExitEaseType);
		}
	}

	private void HideAndShowPreviousPage(GoEaseType easeType)
	{
		continueButtonTransition.Hide();
		nextButtonTransition.Hide();
		prevButtonTransition.Hide();
		GUITransitionUtils.HideAll(pageButtonTransitions);

		// Any running enter tween is killed first, so its onComplete doesn't reset touch input
		// after the page has started leaving.
		Go.killAllTweensWithTarget(pagePivot);
		Go.to(pagePivot, pageExitDuration, new GoTweenConfig()
		      .position(pageEnterNode.position)
		      .scale(pageEnterScale)
		      .setEaseType(easeType)
		      .onComplete(delegate(AbstractGoTween t){ OnFinishedHiding(false); }));
			
		SoundManager.Instance.PlaySound(pageHideSound, SoundGroup.World);
		m_stateMachine.SetState(State.HidingPage);
	}

	private void HideAndShowNextPage(GoEaseType easeType)
	{
		continueButtonTransition.Hide();
		nextButtonTransition.Hide();
		prevButtonTransition.Hide();
		GUITransitionUtils.HideAll(pageButtonTransitions);

		Go.killAllTweensWithTarget(pagePivot);
		Go.to(pagePivot, pageExitDuration, new GoTweenConfig()
		      .position(pageExitNode.position)
		      .scale(pageExitScale)
		      .setEaseType(easeType)
		      .onComplete(delegate(AbstractGoTween t){ OnFinishedHiding(true); }));
			
		SoundManager.Instance.PlaySound(pageHideSound, SoundGroup.World);
		m_stateMachine.SetState(State.HidingPage);
	}
	                     
	private void OnFinishedHiding(bool showNextPage)
	{
		CommentManager.Instance.Hide();
		// The page is hidden before the next one loads. LoadPage turns it on again and places it
		// at the start node.
		pagePivot.gameObject.SetActive(false);

		if (showNextPage)
		{
			ShowNextPage();
		}
		else
		{
			ShowPreviousPage();
		}
	}

	private void ChooseLanguage()
	{
		chooseLanguageTransition.Show();
		CommentManager.Instance.ShowMessages(chooseLanguageComments, true);
		m_stateMachine.SetState(State.ChoosingLanguage);
	}

	private void OnLanguageClicked(GUIButton button)
	{
		GUIButton_Language languageButton = button as GUIButton_Language;
		AnalyticsManager.SendEvent("language_init", "language", languageButton.languageName);
		
		CommentManager.Instance.Hide();
		chooseLanguageTransition.Hide();
		ShowNextPage();
	}

	private void LoadCostumes()
	{
		// The costume preview bundles are held under named references so they stay loaded while
		// the player chooses. The same names must be released in UpdateHidingCostumes.
		BundleManager.Instance.BeginReferenceScope(name);
		BundleManager.Instance.AddReference(maleCostume.previewBundles, "choose_male_costume");
		BundleManager.Instance.AddReference(femaleCostume.previewBundles, "choose_female_costume");
		BundleManager.Instance.EndReferenceScope(name);
		MainCamera.Instance.EnableModelLookAt = true;
		m_stateMachine.SetState(State.LoadingCostumes);
	}

	private void UpdateLoadingCostumes()
	{
		if (BundleManager.Instance.IsLoaded(maleCostume.previewBundles) &&
		    BundleManager.Instance.IsLoaded(femaleCostume.previewBundles))
		{
			BundleManager.Instance.ForceLink(maleCostume.previewBundles);
			chooseCostumeTransition.Show();
			CommentManager.Instance.ShowMessages(chooseCostumeComments, true);
			MainCamera.Instance.EnableModelLookAt = true;
			m_stateMachine.SetState(State.ChoosingCostume);
		}
	}

	private void UpdateChoosingCostume()
	{
	}
	
	private void OnCostumeButtonClicked(GUIButton button)
	{
		ItemSet costumeSet = ItemManager.Instance.GetItemSet("costume");
		ItemSet avatarSet = ItemManager.Instance.GetItemSet("avatar");
		if (button == maleButton)
		{
			costumeSet.EquipItem(maleCostume.name);
			avatarSet.EquipItem(maleAvatar.name);
			maleModel.SendVOEvent2D(VOEvent.Select, true);
			SaveGameManager.LocalPlayerName = GUIUtils.GetTermTranslation(maleCostume.displayName);
			SaveGameManager.LocalPlayerAvatar = maleAvatar;
		}
		else
		{
			costumeSet.EquipItem(femaleCostume.name);
			avatarSet.EquipItem(femaleAvatar.name);
			femaleModel.SendVOEvent2D(VOEvent.Select, true);
			SaveGameManager.LocalPlayerName = GUIUtils.GetTermTranslation(femaleCostume.displayName);
			SaveGameManager.LocalPlayerAvatar = femaleAvatar;
		}
		
		chooseCostumeTransition.Hide();
		CommentManager.Instance.Hide();
		MainCamera.Instance.EnableModelLookAt = false;
		m_stateMachine.SetState(State.HidingCostumes);
	}

	private void UpdateHidingCostumes()
	{
		if (chooseCostumeTransition.IsHidden)
		{
			// References are released only once the hide transition has finished, so the previews
			// stay loaded while they are still on screen.
			BundleManager.Instance.BeginReferenceScope(name);
			BundleManager.Instance.RemoveReference(maleCostume.previewBundles, "choose_male_costume");
			BundleManager.Instance.RemoveReference(femaleCostume.previewBundles, "choose_female_costume");
			BundleManager.Instance.EndReferenceScope(name);
			MainCamera.Instance.EnableModelLookAt = false;
			LoadEquipment();
		}
	}

	private void LoadEquipment()
	{
		BundleManager.Instance.BeginReferenceScope(name);
		BundleManager.Instance.AddReference(defaultSkis.previewBundles, name);
		BundleManager.Instance.AddReference(defaultSnowboard.previewBundles, name);
		BundleManager.Instance.EndReferenceScope(name);
		m_stateMachine.SetState(State.LoadingEquipment);
	}

	private void UpdateLoadingEquipment()
	{
		if (BundleManager.Instance.IsLoaded(defaultSkis.previewBundles) &&
		    BundleManager.Instance.IsLoaded(defaultSnowboard.previewBundles))
		{
			chooseEquipmentTransition.Show();
			CommentManager.Instance.ShowMessages(chooseEquipmentComments, true);
			m_stateMachine.SetState(State.ChoosingEquipment);
		}
	}
	
	private void OnEquipmentButtonClicked(GUIButton button)
	{
		ItemSet equipmentSet = ItemManager.Instance.GetItemSet("equipment");
		if (button == skisButton)
		{
			equipmentSet.EquipItem(defaultSkis.name);
		}
		else
		{
			equipmentSet.EquipItem(defaultSnowboard.name);
		}
		
		chooseEquipmentTransition.Hide();
		m_stateMachine.SetState(State.HidingEquipment);
	}
	
	private void UpdateHidingEquipment()
	{
		if (chooseEquipmentTransition.IsHidden)
		{
			// As with the costumes, the equipment previews are released only after the panel has
			// fully hidden. They are added and removed under the same name.
			BundleManager.Instance.BeginReferenceScope(name);
			BundleManager.Instance.RemoveReference(defaultSkis.previewBundles, name);
			BundleManager.Instance.RemoveReference(defaultSnowboard.previewBundles, name);
			BundleManager.Instance.EndReferenceScope(name);
			ChooseDifficulty();
		}
	}

	private void ChooseDifficulty()
	{
		chooseDifficultyTransition.Show();
		CommentManager.Instance.ShowMessages(chooseDifficultyComments, true);
		m_stateMachine.SetState(State.ChoosingDifficulty);
	}
	
	private void OnDifficultyButtonClicked(GUIButton button)
	{
		Singleton<RankManager>.Instance.CurrentDifficulty = (button == easyButton) ? Difficulty.Easy : Difficulty.Hard;
		chooseDifficultyTransition.Hide();
		m_stateMachine.SetState(State.HidingDifficulty);
	}
	
	private void UpdateHidingDifficulty()
	{
		if (chooseDifficultyTransition.IsHidden)
		{
			// Sent after the difficulty panel hides, when all three choices are known. This relies
			// on costume and equipment each having an equipped item.
			AnalyticsManager.SendEvent("intro_choices",
									   "costume", ItemManager.Instance.GetItemSet("costume").EquippedItem.name,
			                           "equipment", ItemManager.Instance.GetItemSet("equipment").EquippedItem.name,
			                           "difficulty", Singleton<RankManager>.Instance.CurrentDifficulty.ToString());
			m_stateMachine.SetState(State.ReturningToTitle);
		}
	}

	private void OnPageButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State != State.ShowingPage)
		{
			return;
		}

		// Passed on to the hub transition, so it knows whether the paging buttons were on screen
		// when the link was followed.
		bool wasShowingTransition = nextButtonTransition.IsShowing;
		switch (m_currentPage.buttonAction)
		{
		case TutorialButtonAction.ShowWorldMap:
			GUIScreen_HubMainMissions mainMissions = GUIScreen.Get<GUIScreen_HubMainMissions>();
			Mission upgradeableMission = null;
			List<Mission> missions = Singleton<MissionManager>.Instance.mainMissions;
			// Preselects the first locked main mission the player can now afford, if any, on the
			// map.
			for (int i = 0; i < missions.Count; ++i)
			{
				Mission mission = missions[i];
				if (!mission.Unlocked && mission.cost <= SaveGameManager.Coins)
				{
					upgradeableMission = mission;
					break;
				}
			}
			if (upgradeableMission != null)
			{
				mainMissions.SelectMission(upgradeableMission);
			}
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(mainMissions, "map", false, wasShowingTransition);
			// Marks that this screen was left through a link. When it reopens, Opening resumes the
			// current run instead of rebuilding the page list.
			m_wasShowingButtonLink = true;
			break;
		case TutorialButtonAction.ShowProfile:
			m_wasShowingButtonLink = true;
			break;
		case TutorialButtonAction.ShowShopBoosters:
			GUIScreen_HubShop shopBoosters = GUIScreen.Get<GUIScreen_HubShop>();
			shopBoosters.SelectItemSet("booster");
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopBoosters, "shop", false, wasShowingTransition);
			m_wasShowingButtonLink = true;
			break;
		case TutorialButtonAction.ShowPhotos:
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubPhotos>(), "photos", false, wasShowingTransition);
			m_wasShowingButtonLink = true;
			break;
		}
		
		// The page tweens out with no onComplete, so the state stays ShowingPage. The hub
		// transition takes over from here.
		Go.killAllTweensWithTarget(pagePivot);
		Go.to(pagePivot, pageExitDuration, new GoTweenConfig()
		      .position(pageExitNode.position)
		      .scale(pageExitScale)
		      .setEaseType(pageExitEaseType));
			
		SoundManager.Instance.PlaySound(pageHideSound, SoundGroup.World);
	}

	private void UpdateReturningToTitle(float time)
	{
		// Waits for the camera ease set up in UpdateCameraTarget to finish before leaving.
		if (time > returnToTitleDuration)
		{
			Title.Show(false);
			// On the first run, the intro flag is saved before the mission begins, so the choices
			// aren't offered again.
			if (!HasShownIntro)
			{
				HasShownIntro = true;
				SaveGameManager.Save();
				Mission.Instance.Begin();
				m_stateMachine.SetState(State.StartingMission);
			}
			else
			{
				GUIScreenManager.PopScreen();
			}
		}
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
		case State.Opening:
			if (stateRealTime >= firstPageShowDelay)
			{
				// Returning from a link keeps the existing sets and indices, so ShowNextPage
				// carries on after the linked page. Otherwise the unviewed sets are shown, or, if
				// there are none, the viewed ones.
				if (!m_wasShowingButtonLink)
				{
					List<TutorialManager.PageSet> pageSets = Singleton<TutorialManager>.Instance.GetPageSetsToShow();
					if (pageSets == null || pageSets.Count == 0)
					{
						pageSets = Singleton<TutorialManager>.Instance.GetViewedPageSets();
					}
					ShowPageSets(pageSets);
				}
				ShowNextPage();
			}
			break;
		case State.ChoosingLanguage:
			break;
		case State.LoadingPage:
			UpdateLoadingPage();
			break;
		case State.ShowingPage:
			UpdateShowingPage(stateRealTime);
			break;
		case State.HidingPage:
			break;
		case State.LoadingEquipment:
			UpdateLoadingEquipment();
			break;
		case State.ChoosingEquipment:
			break;
		case State.HidingEquipment:
			UpdateHidingEquipment();
			break;
		case State.LoadingCostumes:
			UpdateLoadingCostumes();
			break;
		case State.ChoosingCostume:
			UpdateChoosingCostume();
			break;
		case State.HidingCostumes:
			UpdateHidingCostumes();
			break;
		case State.ChoosingDifficulty:
			break;
		case State.HidingDifficulty:
			UpdateHidingDifficulty();
			break;
		case State.ReturningToTitle:
			UpdateReturningToTitle(stateRealTime);
			break;
		case State.StartingMission:
			break;
		}
	}

	/// <summary>
	/// Returning false leaves the back action unhandled by this screen.
	/// </summary>
	public override bool OnBack()
	{
		return false;
	}

	public override void OnOpening()
	{
		base.OnOpening();
		
		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();
		m_stateMachine.SetState(State.Opening);
		pagePivot.gameObject.SetActive(false);
		Title.Hide();
	}

	public override void OnOpened()
	{
		base.OnOpened();
		AnalyticsManager.SendEvent("open_tutorials");
	}

	public override void OnClosing()
	{
		base.OnClosing();
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
		GUITransitionUtils.HideAll(pageButtonTransitions);
		// Clears the run so the next opening counts pages again and builds a fresh page list.
		m_totalPageCount = 0;
		m_wasShowingButtonLink = false;
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		m_stateMachine.UpdateState();
	}

	protected override void Awake()
	{
		base.Awake();
		m_stateMachine.StateUpdated += OnStateUpdated;
		nextButton.Clicked += OnNextButtonClicked;
		prevButton.Clicked += OnPrevButtonClicked;
		continueButton.Clicked += OnContinueButtonClicked;
		ListUtils.ForEach(languageButtons, 
		                  delegate(GUIButton_Language b) { b.Clicked += OnLanguageClicked; });
		skisButton.Clicked += OnEquipmentButtonClicked;
		snowboardButton.Clicked += OnEquipmentButtonClicked;
		maleButton.Clicked += OnCostumeButtonClicked;
		femaleButton.Clicked += OnCostumeButtonClicked;
		easyButton.Clicked += OnDifficultyButtonClicked;
		hardButton.Clicked += OnDifficultyButtonClicked;
		pageButton.Clicked += OnPageButtonClicked;
	}
}
