using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIScreen_HubShop : GUIScreen
{
	private const string OfferZoneId = "offer_shop";

	#region Public

	[Serializable]
	public class Tab
	{
		public string		iconName;
		public string[]		itemSetNames;
		public bool			hasProducts;
		public bool			showOffers;
		public Item			defaultItem;

		public Item			LastItem { get; set; }
	}

	// Shop
	[Header("Shop")]
	public string				titleText = "Shop";
	public float				scrollToSelectedItemOffset = 800.0f;
	public float				tabShowDuration = 0.5f;
	public float				tabHideDuration = 0.5f;
	public GUITransition		pedestalTransition;
	public GUIElementList		tabList;
	public GUITransition		tabListTransition;
	public GUITransition		itemListTransition;
	public GUIElementList		itemSetList;
	public UIScrollView			itemListScrollView;
	public GUIShopItemPedestal	itemPedestal;
	public Tab[]				tabs;
	public GUITransition		overlayTransition;
	public float				earnCoinsButtonListOffset = -100.0f;
	public float				earnCoinsButtonHeight = 200.0f;
	public float				restoreTransactionsButtonListOffset = -100.0f;

	// Product purchasing
	[Header("Product purchasing")]
	public GUITransition		purchaseProductTransition;
	public UISprite				productIconSprite;
	public UILabel				productNameLabel;
	public GameObject			productProcessingObject;
	public GameObject			productCompletedObject;
	public Sound[]				productCompletedSounds;

	// Earn coins
	[Header("Earn coins")]
	public GUIButton			earnCoinsButton;

	// Restore transactions
	[Header("Restore transactions")]
	public GUIButton			restoreTransactionsButton;
	public GUITransition		restoreTransactionsTransition;
	public GameObject			restoreTransactionsProcessingObject;
	public GameObject			restoreTransactionsCompletedObject;
	public Sound[]				restoreTransactionsCompletedSounds;

	// Collection
	[Header("Collection")]
	public GUITransition		collectionBuyPartialConfirmTransition;
	public UISprite				collectionIconSprite;
	public UILabel				collectionNameLabel;
	public GUIButton			collectionBuyCancelButton;
	public GUIButton			collectionBuyConfirmButton;

	// Rank requirement
	[Header("Rank requirement")]
	public GUITransition		rankRequirementTransition;
	public Sound[]				rankRequirementSounds;
	public UILabel				rankRequirementRankLabel;
	public GUIButton			rankRequirementBackButton;

	// Item requirement
	[Header("Item requirement")]
	public GUITransition		itemRequirementTransition;
	public Sound[]				itemRequirementSounds;
	public UILabel				itemRequirementLabel;
	public string				itemRequirementTerm = "ITEM_REQUIRES_ITEM";
	public GUIButton			itemRequirementItemButton;
	public UISprite				itemRequirementItemIconSrite;
	public UILabel				itemRequirementItemNameLabel;
	public GUIButton			itemRequirementCollectionButton;
	public UISprite				itemRequirementCollectionItemIconSrite;
	public UILabel				itemRequirementCollectionItemNameLabel;

	// Demo
	[Header("Demo")]
	public GUITransition		demoBlockedTransition;
	public GUIButton			demoBlockedBackButton;

	// Error
	[Header("Error")]
	public GUITransition		errorTransition;
	public UILabel				errorLabel;
	public Sound[]				errorSounds;
	public GUIButton			errorCloseButton;

	// Comments
	[Header("Comments")]
	public float				noInteractionCommentTime = 15.0f;
	public float				generalCommentTime = 45.0f;
	public CommentMessageBag	commentBag;

	// Camera
	[Header("Camera")]
	public CameraTargetSettings	cameraTargetSettings;
	public GoEaseType			cameraEaseType = GoEaseType.SineInOut;
	public float				cameraEaseDuration = 0.5f;

	public static Action<Item>	ItemPurchased;

	public override bool ShouldLookAtUICamera
	{
		get { return true; }
	}

	/// <summary>
	/// Returning false leaves the camera untouched. When true, the camera starts from the initial
	/// target at the mission start and eases to this screen's settings.
	/// </summary>
	public override bool UpdateCameraTarget(
		float				deltaTime,
		float				elapsedTime,
		CameraTarget		initialTarget,
		ref CameraTarget	currentTarget)
	{
		// We want the camera to smoothly transition between targets if this screen is being opened while we're on the
		// Hub. If the Hub isn't in the screen stack we know it's being opened from multiplayer (at which point we
		// don't want to want to modify the camera anyway).
		if (!GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_Hub>()))
		{
			return false;
		}

		// Look at the default settings then ease to our selected settings.
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.EaseToSettings(
			cameraTargetSettings,
			cameraEaseType,
			elapsedTime,
			Mathf.Max(0.1f, cameraEaseDuration));

		return true;
	}

	/// <summary>
	/// Opens the tab that holds the named item set and points it at that set's equipped item. The
	/// first tab listing the name wins; an unknown name does nothing.
	/// </summary>
	public void SelectItemSet(string itemSetName)
	{
		int selectedTabIndex = -1;
		Item selectedItem = null;

		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs[i].itemSetNames.Contains(itemSetName))
			{
				selectedTabIndex = i;
				selectedItem = ItemManager.Instance.GetItemSet(itemSetName).EquippedItem;
				break;
			}
		}

		if (selectedTabIndex == -1)
		{
			return;
		}

		if (!IsOpen)
		{
			// The screen is closed, so only remember the tab and item; OnOpening selects the tab
			// and ShowTab highlights the item when the shop next opens.
			SetLastTabAndItem(selectedTabIndex, selectedItem);
			itemPedestal.AutoSelectMainButtonOnShowItem = true;
		}
		else if (selectedTabIndex != m_selectedTabIndex)
		{
			tabs[selectedTabIndex].LastItem = selectedItem;
			itemPedestal.AutoSelectMainButtonOnShowItem = true;
			SelectTab(selectedTabIndex);
		}
		else if (selectedItem)
		{
			Tab selectedTab = tabs[m_selectedTabIndex];

			if (selectedTab.LastItem &&
			    selectedTab.LastItem != selectedItem)
			{
				GUIElement_ShopItem itemElement = FindItemElement(selectedItem);

				if (itemElement)
				{
					SelectItem(itemElement);
				}
			}
		}
	}

	/// <summary>
	/// Like SelectItem(string) but for a given item. It is ignored while the pedestal locks input,
	/// for a null item, or when no tab lists the item's set.
	/// </summary>
	public void SelectItem(Item item)
	{
		if (itemPedestal.LockUserInput)
		{
			return;
		}

		if (!item)
		{
			return;
		}

		// The item sets known by the shop may not match the item sets known by the game
		// (i.e., ItemManager). We only care that the shop knows about the item set.
		ItemSet itemSet = ItemManager.Instance.GetItemSet(item);

		if (itemSet == null)
		{
			return;
		}

		int selectedTabIndex = -1;

		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs[i].itemSetNames.Contains(itemSet.name))
			{
				selectedTabIndex = i;
				break;
			}
		}

		if (selectedTabIndex == -1)
		{
			return;
		}

		if (!IsOpen)
		{
			SetLastTabAndItem(selectedTabIndex, item);
			itemPedestal.AutoSelectMainButtonOnShowItem = true;
		}
		else if (selectedTabIndex != m_selectedTabIndex)
		{
			tabs[selectedTabIndex].LastItem = item;
			itemPedestal.AutoSelectMainButtonOnShowItem = true;
			SelectTab(selectedTabIndex);
		}
		else if (item)
		{
			Tab selectedTab = tabs[m_selectedTabIndex];

			if (selectedTab.LastItem &&
				selectedTab.LastItem != item)
			{
				GUIElement_ShopItem itemElement = FindItemElement(item);

				if (itemElement)
				{
					SelectItem(itemElement);
				}
			}
		}
	}

	/// <summary>
	/// Searches every item set element currently in the list, so it only finds items from the tab
	/// that is built now. Returns null for a null item or when nothing matches.
	/// </summary>
	private GUIElement_ShopItem FindItemElement(Item item)
	{
		if (!item)
		{
			return null;
		}

		for (int i = 0; i < itemSetList.ElementCount; i++)
		{
			GUIElement_ShopItemSet itemSetElement = itemSetList.GetElementAt<GUIElement_ShopItemSet>(i);
			GUIElement_ShopItem itemElement = itemSetElement.FindItemElement(item);

			if (itemElement)
			{
				return itemElement;
			}
		}

		return null;
	}

	private void SetLastTabAndItem(int tabIndex, Item item)
	{
		m_lastTabIndex = tabIndex;
		// Writes the stored index without touching m_selectedTabIndex, so the next OnOpening
		// builds this tab and shows this item first.
		tabs[tabIndex].LastItem = item;
	}

	/// <summary>
	/// Only acts in TabVisible, so clicks during a tab transition or while an overlay is up are
	/// dropped. Deselects the previous element first so that at most one element shows as selected.
	/// </summary>
	private void SelectItem(GUIElement_ShopItem itemElement)
	{
		if (m_stateMachine.State != State.TabVisible)
		{
			return;
		}

		if (itemElement == m_currentItemElement)
		{
			return;
		}

		Tab currentTab = tabs[m_selectedTabIndex];

		GUIElement_ShopItem lastItemElement = FindItemElement(currentTab.LastItem);

		if (lastItemElement)
		{
			lastItemElement.IsSelected = false;
		}

		m_currentItemElement = itemElement;
		m_currentItemElement.IsSelected = true;
		currentTab.LastItem = m_currentItemElement.Item;
		itemPedestal.SelectItem(m_currentItemElement.Item);
	}

	/// <summary>
	/// Selecting the current tab again returns early. OnOpening resets m_selectedTabIndex to -1
	/// first so that reopening on the same tab still runs this.
	/// </summary>
	private void SelectTab(int tabIndex)
	{
		if (tabIndex == m_selectedTabIndex)
		{
			return;
		}

		m_selectedTabIndex = tabIndex;
		m_lastTabIndex = tabIndex;
		m_currentItemElement = null;
		m_lastFocusedItemButton = null;

		for (int i = 0; i < tabs.Length; i++)
		{
			GUIElement_ShopTab tabElement = tabList.GetElementAt<GUIElement_ShopTab>(i);

			tabElement.IsSelected = i == m_selectedTabIndex;
		}

		Tab selectedTab = tabs[m_selectedTabIndex];
		Item lastItem = selectedTab.LastItem;

		// Challenge stars get their challenge reassigned in OnOpening, so a star stored on an
		// earlier visit may no longer have one.
		if (lastItem is Item_ChallengeStar)
		{
			Item_ChallengeStar challengeStar = lastItem as Item_ChallengeStar;

			// If this is a challenge star but has no challenge (e.g., because the player played a fewer number of
			// missions than the shop was opened last time) we ignore it and just pick another item.
			if (challengeStar.Challenge == null)
			{
				lastItem = null;
			}
		}

		if (!lastItem)
		{
			if (selectedTab.defaultItem)
			{
				lastItem = selectedTab.defaultItem;
			}
			else
			{
				// No default item set; pick the equipped item, else the first discounted item, else the first item.
				ItemSet itemSet = ItemManager.Instance.GetItemSet(selectedTab.itemSetNames[0]);

				if (itemSet.EquippedItem)
				{
					lastItem = itemSet.EquippedItem;
				}
				else
				{
					lastItem = itemSet.items.Find(i => i.IsDiscounted);

					if (!lastItem)
					{
						lastItem = itemSet.items[0];
					}
				}
			}

			tabs[m_selectedTabIndex].LastItem = lastItem;
		}

		// The pedestal changes right away, but the item list is only rebuilt after HidingTab lasts
		// tabHideDuration and ShowTab runs.
		itemPedestal.SelectItem(lastItem);

		// In these states the old list is on screen and has to animate out. From Closed, OnOpening
		// calls ShowTab directly afterwards.
		if (m_stateMachine.State == State.TabVisible ||
			m_stateMachine.State == State.ShowingTab ||
			m_stateMachine.State == State.GetCoins ||
			m_stateMachine.State == State.NeedItem)
		{
			HideTab();
		}
	}

	private void HideTab()
	{
		itemListTransition.Hide();
		m_stateMachine.SetState(State.HidingTab);
	}

	private void ShowTab()
	{
		pedestalTransition.Show();
		tabListTransition.Show();

		// The list is rebuilt from scratch on every show, so element references from the previous
		// tab, such as m_currentItemElement, are stale until reassigned below.
		itemSetList.ClearElements();

		if (itemListScrollView.panel) {
			itemListScrollView.ResetPosition();
		}

		Tab selectedTab = tabs[m_selectedTabIndex];

		// Add all item sets to the list.
		foreach (string itemSetName in selectedTab.itemSetNames)
		{
			ItemSet itemSet = ItemManager.Instance.GetItemSet(itemSetName);
			GUIElement_ShopItemSet itemSetElement = itemSetList.AddElement<GUIElement_ShopItemSet>();

			itemSetElement.Setup(itemSet, SelectItem, OnItemNavigate, OnItemFocused);
		}

		itemSetList.UpdateElementPositions();

		Vector3 selectedItemOffset = Vector3.zero;

		// Select the last item as shown by this tab.
		GUIElement_ShopItem itemElement = FindItemElement(selectedTab.LastItem);

		if (itemElement)
		{
			m_currentItemElement = itemElement;
			m_currentItemElement.IsSelected = true;
			// Position of the selected item in list space, used below to scroll it into view.
			selectedItemOffset = itemSetList.transform.InverseTransformPoint(itemElement.transform.position);
		}

		itemListTransition.Show();

		// Move the special buttons below the list, but above the static position of the "Earn Coins" button.
		float buttonListY = itemSetList.transform.localPosition.y + itemSetList.AccumulatedSizeOffset.y;

		if (selectedTab.showOffers &&
		    AdManager.CanShowAd(OfferZoneId, AdType.Offer))
		{
			// Move down the button list to make room for the "Earn Coins" button above it.
			buttonListY += earnCoinsButtonListOffset;
			Vector3 earnCoinsButtonPosition = earnCoinsButton.transform.localPosition;
			earnCoinsButtonPosition.y = buttonListY;
			earnCoinsButton.transform.localPosition = earnCoinsButtonPosition;
			earnCoinsButton.gameObject.SetActive(true);
			// Keeps the restore button below the earn-coins button. For example, with the default
			// -100 offset and 200 height, a list ending at y=-1000 puts earn coins at -1100 and
			// restore at -1400.
			buttonListY -= earnCoinsButtonHeight;
		}
		else
		{
			earnCoinsButton.gameObject.SetActive(false);
		}

		// We only display this button if this platform supports restoring transactions and this tab has products.
		if (Singleton<StoreManager>.Instance.IsRestoreTransactionsSupported && selectedTab.hasProducts)
		{
			buttonListY += restoreTransactionsButtonListOffset;
			Vector3 restoreTransactionsButtonPosition = restoreTransactionsButton.transform.localPosition;
			restoreTransactionsButtonPosition.y = buttonListY;
			restoreTransactionsButton.transform.localPosition = restoreTransactionsButtonPosition;
			restoreTransactionsButton.gameObject.SetActive(true);
		}
		else
		{
			restoreTransactionsButton.gameObject.SetActive(false);
		}

		// Scroll so the selected item sits scrollToSelectedItemOffset below the top. Only the
		// vertical axis moves, and RestrictWithinBounds clamps the result near the ends of the
		// list.
		if (itemListScrollView.panel)
		{
			Vector3 offset = -selectedItemOffset;
			offset.y -= scrollToSelectedItemOffset;
			offset.x = 0.0f;
			offset.z = 0.0f;
			// Bounds must be recomputed after the rebuild and the button moves, or the scroll
			// clamp would use the old tab's size.
			itemListScrollView.InvalidateBounds();
			itemListScrollView.ResetPosition();
			itemListScrollView.MoveRelative(offset);
			itemListScrollView.RestrictWithinBounds(true);
		}

		m_stateMachine.SetState(State.ShowingTab);
	}

	#endregion

	#region Private

	private enum State
	{
		Closed,
		ShowingTab,
		TabVisible,
		PurchaseProductProcessing,
		PurchaseProductComplete,
		EarningCoins,
		RestoreTransactionsProcessing,
		RestoreTransactionsComplete,
		CollectionBuyConfirm,
		CollectionPreparingToShow,
		CollectionShowing,
		GetCoins,
		NeedRank,
		NeedItem,
		DemoBlocked,
		Error,
		HidingTab,
		Closing
	}
	
	private SimpleStateMachine<State>	m_stateMachine;
	private float						m_transitionDuration;
	private int							m_selectedTabIndex;
	private int							m_lastTabIndex;
	private GUIElement_ShopItem			m_currentItemElement;
	private GUIButton					m_lastFocusedTabButton;
	private GUIButton					m_lastFocusedItemButton;
	private float						m_lastInteractTime;
	private float						m_lastCommentTime;
	private Item_Collection				m_collectionToShow;
	private Item						m_itemRequirementItem;
	private Item_Collection				m_itemRequirementCollection;

	protected override void Awake()
	{
		base.Awake();

		m_stateMachine = new SimpleStateMachine<State>();
		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateExited += OnStateExited;
		m_stateMachine.StateUpdated += OnStateUpdated;

		itemPedestal.StartedProductPurchase += OnStartedProductPurchase;
		itemPedestal.CollectionBuyRequiresConfirm += OnCollectionBuyRequiresConfirm;
		itemPedestal.CollectionPurchased += OnCollectionPurchased;
		itemPedestal.ItemPurchased += OnItemPurchased;
		itemPedestal.ItemPurchaseFailed += OnItemPurchaseFailed;
		itemPedestal.ItemEquipped += OnItemEquipped;
		itemPedestal.NeedMoreCoins += OnNeedMoreCoins;
		itemPedestal.NeedRank += OnNeedRank;
		itemPedestal.NeedItem += OnNeedItem;
		itemPedestal.UserInteracted += OnUserInteracted;
		itemPedestal.NavigateLeft += OnPedestalNavigateLeft;

		errorCloseButton.Clicked += OnErrorCloseButtonClicked;
		earnCoinsButton.Clicked += OnEarnCoinsButtonClicked;
		restoreTransactionsButton.Clicked += OnRestoreTransactionsButtonClicked;
		collectionBuyCancelButton.Clicked += OnCollectionBuyCancelButtonClicked;
		collectionBuyConfirmButton.Clicked += OnCollectionBuyConfirmButtonClicked;
		itemRequirementItemButton.Clicked += OnItemRequirementButtonClicked;
		itemRequirementCollectionButton.Clicked += OnItemRequirementButtonClicked;
	}

	private void OnUserInteracted()
	{
		m_lastInteractTime = TimeSinceOpen;
	}

	private void OnPedestalNavigateLeft()
	{
		if (m_lastFocusedItemButton)
		{
			UICamera.selectedObject = m_lastFocusedItemButton.gameObject;
		}
		else if (m_currentItemElement)
		{
			UICamera.selectedObject = m_currentItemElement.button.gameObject;
		}
		else
		{
			Tab selectedTab = tabs[m_selectedTabIndex];
			GUIElement_ShopItem itemElement = FindItemElement(selectedTab.LastItem);

			if (itemElement)
			{
				UICamera.selectedObject = itemElement.button.gameObject;
			}
		}
	}

	private void OnStateEntered(State state)
	{
		switch (state)
		{
		case State.Closed:
		case State.ShowingTab:
		case State.TabVisible:
		case State.Closing:
			overlayTransition.Hide();
			break;
		case State.PurchaseProductProcessing:
			overlayTransition.Show();
			purchaseProductTransition.Show();
			productProcessingObject.SetActive(true);
			productCompletedObject.SetActive(false);
			UICamera.selectedObject = overlayTransition.gameObject;
			break;
		case State.PurchaseProductComplete:
			productProcessingObject.SetActive(false);
			productCompletedObject.SetActive(true);
			SoundManager.Instance.PlayRandomSound(productCompletedSounds, SoundGroup.UI);
			break;
		case State.RestoreTransactionsProcessing:
			overlayTransition.Show();
			restoreTransactionsTransition.Show();
			restoreTransactionsProcessingObject.SetActive(true);
			restoreTransactionsCompletedObject.SetActive(false);
			UICamera.selectedObject = overlayTransition.gameObject;
			break;
		case State.RestoreTransactionsComplete:
			restoreTransactionsProcessingObject.SetActive(false);
			restoreTransactionsCompletedObject.SetActive(true);
			SoundManager.Instance.PlayRandomSound(restoreTransactionsCompletedSounds, SoundGroup.UI);
			break;
		case State.CollectionBuyConfirm:
			overlayTransition.Show();
			collectionBuyPartialConfirmTransition.Show();
			break;
		case State.GetCoins:
			GUIPiece.Get<GUIPiece_HubGetCoins>().Show();
			break;
		case State.NeedRank:
			overlayTransition.Show();
			// Reads the current element, so NeedRank may only be entered while an item element is
			// selected.
			rankRequirementRankLabel.text = m_currentItemElement.Item.requirements.rank.ToString();
			rankRequirementTransition.Show();
			SoundManager.Instance.PlayRandomSound(rankRequirementSounds, SoundGroup.UI);
			UICamera.selectedObject = rankRequirementBackButton.gameObject;
			break;
		case State.NeedItem:
			overlayTransition.Show();
			// Both requirement fields are set by OnNeedItem just before this state is entered. A
			// null collection would throw here.
			itemRequirementItemIconSrite.spriteName = m_itemRequirementItem.iconName;
			GUIUtils.SetTerm(itemRequirementItemNameLabel, m_itemRequirementItem.displayName);
			itemRequirementCollectionItemIconSrite.spriteName = m_itemRequirementCollection.iconName;
			GUIUtils.SetTerm(itemRequirementCollectionItemNameLabel, m_itemRequirementCollection.displayName);
			// The item's localized name is passed as the argument of itemRequirementTerm. It is
			// read back from the label, so the label has to be set first.
			GUIUtils.SetTerm(itemRequirementLabel, itemRequirementTerm, itemRequirementItemNameLabel.text);
			itemRequirementTransition.Show();
			SoundManager.Instance.PlayRandomSound(itemRequirementSounds, SoundGroup.UI);
			UICamera.selectedObject = itemRequirementItemButton.gameObject;
			break;
		case State.DemoBlocked:
			overlayTransition.Show();
			demoBlockedTransition.Show();
			UICamera.selectedObject = demoBlockedBackButton.gameObject;
			break;
		case State.Error:
			overlayTransition.Show();
			errorTransition.Show();
			// An error can interrupt either processing popup, so both are hidden here.
			restoreTransactionsTransition.Hide();
			purchaseProductTransition.Hide();
			SoundManager.Instance.PlayRandomSound(errorSounds, SoundGroup.UI);
			break;
		}
	}

	private void OnStateExited(State state, State nextState)
	{
		switch (state)
		{
		case State.PurchaseProductComplete:
			purchaseProductTransition.Hide();
			break;
		case State.RestoreTransactionsComplete:
			restoreTransactionsTransition.Hide();

			if (m_currentItemElement)
			{
				UICamera.selectedObject = m_currentItemElement.button.gameObject;
			}

			break;
		case State.Error:
			errorTransition.Hide();
			break;
		}
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
		case State.Closed:
			break;
		case State.ShowingTab:
			if (stateRealTime > tabShowDuration)
			{
				m_stateMachine.SetState(State.TabVisible);
			}
			break;
		case State.TabVisible:
			// Pending gift rewards pop up as soon as the tab is idle, checked every frame while in
			// this state.
			if (GUIScreen.Get<GUIScreen_HubGift>().HasPendingRewards())
			{
				GUIScreen.Get<GUIScreen_HubGift>().ShowPendingRewards();
			}
			break;
		case State.HidingTab:
			if (stateRealTime > tabHideDuration)
			{
				ShowTab();
			}
			break;
		case State.PurchaseProductComplete:
			if (stateRealTime >= 1.0f)
			{
				m_stateMachine.SetState(State.TabVisible);
			}
			break;
		case State.RestoreTransactionsComplete:
			if (stateRealTime >= 1.0f)
			{
				m_stateMachine.SetState(State.TabVisible);
			}
			break;
		case State.CollectionPreparingToShow:
			// Waits at least one second and until no screen is blocking before handing the
			// collection to the gift screen.
			if (stateRealTime >= 1.0f && !GUIScreenManager.IsBlocked)
			{
				GUIScreen.Get<GUIScreen_HubGift>().ShowCollection(m_collectionToShow);
				m_stateMachine.SetState(State.CollectionShowing);
			}
			break;
		}
	}

	private void Close()
	{
		GUIScreenManager.PopScreen();
	}

	private void OnTabClick(GUIButton button)
	{
		int tabIndex = tabList.FindElementIndex<GUIElement_ShopTab>(e => e.button == button);

		if (itemPedestal.LockUserInput)
		{
			// Ensure that the clicked tab is appropriately selected.
			if (tabIndex != m_selectedTabIndex)
			{
				button.IsSelected = false;
			}

			return;
		}

		// Disabled tabs are not an error. They open the demo-blocked popup instead.
		if (button.IsDisabled)
		{
			m_stateMachine.SetState(State.DemoBlocked);
			return;
		}

		SelectTab(tabIndex);
	}

	private bool OnTabNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (navigationDir == GUINavigationDir.Right)
		{
			if (m_lastFocusedItemButton)
			{
				UICamera.selectedObject = m_lastFocusedItemButton.gameObject;
			}
			else if (m_currentItemElement)
			{
				UICamera.selectedObject = m_currentItemElement.button.gameObject;
			}

			return true;
		}

		return false;
	}

	private void OnTabFocused(GUIButton button, bool isFocused)
	{
		if (isFocused)
		{
			m_lastFocusedTabButton = button;
		}
	}

	private bool OnItemNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (!itemPedestal.LockUserInput)
		{
			if (m_stateMachine.State == State.TabVisible &&
				!isRepeat)
			{
				// Moving left returns to the tab last focused, or else to the active tab's button.
				if (navigationDir == GUINavigationDir.Left) 
				{
					if (m_lastFocusedTabButton)
					{
						UICamera.selectedObject = m_lastFocusedTabButton.gameObject;
					}
					else
					{
						GUIElement_ShopTab tabElement = tabList.GetElementAt<GUIElement_ShopTab>(m_selectedTabIndex);
						UICamera.selectedObject = tabElement.button.gameObject;
					}

					return true;
				}
				else if (navigationDir == GUINavigationDir.Right)
				{
					GameObject newSelectedObject = itemPedestal.GetActiveButton();

					// The info button is the fallback when the pedestal has no active button.
					if (!newSelectedObject)
					{
						newSelectedObject = itemPedestal.infoButton.gameObject;
					}

					UICamera.selectedObject = newSelectedObject;

					return true;
				}
			}
		}

		return false;
	}

	private void OnItemFocused(GUIButton button, bool isFocused)
	{
		if (isFocused)
		{
			m_lastFocusedItemButton = button;
		}
	}

	private void OnStartedProductPurchase(Item_Product product)
	{
		productIconSprite.spriteName = product.iconName;
		GUIUtils.SetTerm(productNameLabel, product.displayName);
		m_stateMachine.SetState(State.PurchaseProductProcessing);
	}

	private void OnItemPurchased(Item item)
	{
		if (m_currentItemElement)
		{
			m_currentItemElement.UpdateAfterPurchase();
		}

		if (m_stateMachine.State == State.PurchaseProductProcessing)
		{
			m_stateMachine.SetState(State.PurchaseProductComplete);
		}

		// Assumes an item element is selected, as purchases start from the pedestal of the current
		// item.
		UICamera.selectedObject = m_currentItemElement.button.gameObject;

		// Some external listeners need to act on item purchases.
		if (ItemPurchased != null)
		{
			ItemPurchased(item);
		}
	}

	private void OnItemPurchaseFailed(string reason)
	{
		errorLabel.text = reason;
		m_stateMachine.SetState(State.Error);
	}

	private void OnItemEquipped(Item item, Item lastItem)
	{
		GUIElement_ShopItem lastItemElement = FindItemElement(lastItem);
		
		if (lastItemElement)
		{
			lastItemElement.IsEquipped = false;
		}

		GUIElement_ShopItem itemElement = FindItemElement(item);

		if (itemElement)
		{
			itemElement.IsEquipped =true;
		}

		UICamera.selectedObject = m_currentItemElement.button.gameObject;
	}
	
	private void OnEarnCoinsButtonClicked(GUIButton button)
	{
		// We replace this screen with the offer screen. We don't need to know about what the player did with the offer.
		GUIScreen.Get<GUIScreen_HubOffer>().ShowForZone(OfferZoneId);
	}

	private void OnRestoreTransactionsButtonClicked(GUIButton button)
	{
		m_stateMachine.SetState(State.RestoreTransactionsProcessing);
		Singleton<StoreManager>.Instance.RestoreTransactions();
	}

	private void OnRestoreTransactionsSucceeded()
	{
		// A result arriving after the state has already changed, for example after an error or
		// closing, is ignored.
		if (m_stateMachine.State == State.RestoreTransactionsProcessing)
		{
			// We don't really know which items would have been restored. We refresh all known items instead.
			itemSetList.ForEachElement<GUIElement_ShopItemSet>(i => i.UpdateAllItemsAfterPurchase());
			itemPedestal.SetupItemDetails();
			m_stateMachine.SetState(State.RestoreTransactionsComplete);
		}
	}

	private void OnRestoreTransactionsFailed(string reason)
	{
		errorLabel.text = reason;
		m_stateMachine.SetState(State.Error);
	}

	private void OnCollectionBuyRequiresConfirm(Item_Collection collection)
	{
		if (m_stateMachine.State == State.TabVisible)
		{
			collectionBuyPartialConfirmTransition.Show();
			GUIUtils.SetTerm(collectionNameLabel, collection.displayName);
			collectionIconSprite.spriteName = collection.iconName;
			m_stateMachine.SetState(State.CollectionBuyConfirm);
		}
	}

	private void OnCollectionBuyConfirmButtonClicked(GUIButton obj)
	{
		if (m_stateMachine.State == State.CollectionBuyConfirm)
		{
			overlayTransition.Hide();
			collectionBuyPartialConfirmTransition.Hide();
			m_stateMachine.SetState(State.TabVisible);
			itemPedestal.OnCollectionBuyConfirmed();
		}
	}

	private void OnCollectionBuyCancelButtonClicked(GUIButton obj)
	{
		if (m_stateMachine.State == State.CollectionBuyConfirm)
		{
			overlayTransition.Hide();
			collectionBuyPartialConfirmTransition.Hide();
			m_stateMachine.SetState(State.TabVisible);
			itemPedestal.OnCollectionBuyCancelled();
		}
	}

	private void OnCollectionPurchased(Item_Collection collection)
	{
		// Only product purchases lead to the collection reveal, which is shown after the
		// purchase-complete state.
		if (m_stateMachine.State == State.PurchaseProductProcessing)
		{
			// Show the collection after the product has completed.
			m_collectionToShow = collection;
			m_stateMachine.SetState(State.CollectionPreparingToShow);
		}
	}

	private void OnNeedMoreCoins()
	{
		if (m_stateMachine.State == State.TabVisible)
		{
			m_stateMachine.SetState(State.GetCoins);
		}
	}

	private void OnGetCoinsHiding()
	{
		if (m_stateMachine.State == State.GetCoins)
		{
			m_stateMachine.SetState(State.TabVisible);
		}
	}

	private void OnNeedRank()
	{
		if (m_stateMachine.State == State.TabVisible)
		{
			m_stateMachine.SetState(State.NeedRank);
		}
	}

	private void OnNeedItem(Item item, Item_Collection collection)
	{
		if (m_stateMachine.State == State.TabVisible)
		{
			m_itemRequirementItem = item;
			m_itemRequirementCollection = collection;
			m_stateMachine.SetState(State.NeedItem);
		}
	}

	private void OnItemRequirementButtonClicked(GUIButton button)
	{
		if (itemRequirementTransition.IsShowing)
		{
			overlayTransition.Hide();
			itemRequirementTransition.Hide();

			if (button == itemRequirementItemButton)
			{
				// A missing mission requirement leaves the shop for the missions map. Anything
				// else is selected in the shop, possibly switching tabs.
				if (m_itemRequirementItem is Mission)
				{
					GUIScreen_HubMainMissions missionsScreen = GUIScreen.Get<GUIScreen_HubMainMissions>();

					// Transition to the main missions screen and select the mission we need.
					GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(missionsScreen, "map", false, false);
					missionsScreen.SelectMission((Mission)m_itemRequirementItem);
				}
				else
				{
					SelectItem(m_itemRequirementItem);
				}
			}
			else
			{
				SelectItem(m_itemRequirementCollection);
			}
		}
	}

	private void OnErrorCloseButtonClicked(GUIButton button)
	{
		overlayTransition.Hide();
		errorTransition.Hide();
		m_stateMachine.SetState(State.TabVisible);
	}

	#region Override GUIScreen

	public override void OnOpening()
	{
		base.OnOpening();

		AdManager.CacheAd(OfferZoneId, AdType.Offer);
		m_stateMachine.SetState(State.Closed);

		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(titleText);
		GUIPiece.Get<GUIPiece_HubGetCoins>().Hiding += OnGetCoinsHiding;

		MainCamera.Instance.EnableModelLookAt = true;

		// Add all the tabs to the list, but don't show them until the screen has finished opening.
		if (tabList.ElementCount == 0)
		{
			foreach (Tab tab in tabs)
			{
				GUIElement_ShopTab tabElement = tabList.AddElement<GUIElement_ShopTab>();

				tabElement.iconSprite.spriteName = tab.iconName;
				tabElement.button.Clicked = OnTabClick;
				tabElement.button.CustomNavigate = OnTabNavigate;
				tabElement.button.Focused += OnTabFocused;
			}

			tabList.UpdateElementPositions();
		}

		if (Singleton<StoreManager>.Instance.IsRestoreTransactionsSupported)
		{
			// Subscribed only when restoring is supported. OnClosing checks the same condition
			// when unsubscribing, so subscribe and unsubscribe stay paired.
			Singleton<StoreManager>.Instance.OnRestoreTransactionsFailed += OnRestoreTransactionsFailed;
			Singleton<StoreManager>.Instance.OnRestoreTransactionsSucceeded += OnRestoreTransactionsSucceeded;		
		}

		{
			// Important: Update and reassign all challenges, since they may have changed states if the player opened a new
			//            mission.
			ItemSet challenges = ItemManager.Instance.GetItemSet("challenge_star");
			List<Challenge> activeChallenges = Mission.Instance.GenerateChallengeList();

			// Stars are matched to challenges by index. Stars past the list's end, or whose
			// challenge lacks its basic requirements, get null, and SelectTab skips stars with no
			// challenge.
			for (int i = 0; i < challenges.items.Length; i++)
			{
				Item_ChallengeStar challengeStar = challenges.items[i] as Item_ChallengeStar;

				if (i < activeChallenges.Count &&
					activeChallenges[i].HasBasicRequirements)
				{
					challengeStar.Challenge = activeChallenges[i];
				}
				else
				{
					challengeStar.Challenge = null;
				}
			}
		}

		AnalyticsManager.SendEvent("open_shop");

		// Forces SelectTab to run even if the last tab equals the stale selected index.
		m_selectedTabIndex = -1;
		SelectTab(m_lastTabIndex);
		m_lastInteractTime = TimeSinceOpen;
		m_lastCommentTime = TimeSinceOpen;

		itemPedestal.OnShopOpened();

		ShowTab();
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	public override void OnClosing()
	{
		base.OnClosing();

		MainCamera.Instance.EnableModelLookAt = false;
		m_stateMachine.SetState(State.Closing);
		GUIPiece.Get<GUIPiece_HubGetCoins>().Hiding -= OnGetCoinsHiding;

		itemPedestal.OnShopClosing();

		if (Singleton<StoreManager>.Instance.IsRestoreTransactionsSupported)
		{
			Singleton<StoreManager>.Instance.OnRestoreTransactionsFailed -= OnRestoreTransactionsFailed;
			Singleton<StoreManager>.Instance.OnRestoreTransactionsSucceeded -= OnRestoreTransactionsSucceeded;		
		}
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override bool OnBack()
	{
		if (itemPedestal.LockUserInput)
		{
			return false;
		}

		switch (m_stateMachine.State)
		{
		case State.CollectionBuyConfirm:
			OnCollectionBuyCancelButtonClicked(collectionBuyCancelButton);
			UICamera.selectedObject = itemPedestal.GetActiveButton();
			return true;
		case State.Error:
			OnErrorCloseButtonClicked(errorCloseButton);
			UICamera.selectedObject = itemPedestal.GetActiveButton();
			return true;
		case State.GetCoins:
			GUIPiece.Get<GUIPiece_HubGetCoins>().Hide();
			UICamera.selectedObject = itemPedestal.GetActiveButton();
			return true;
		case State.NeedRank:
			overlayTransition.Hide();
			rankRequirementTransition.Hide();
			m_stateMachine.SetState(State.TabVisible);
			UICamera.selectedObject = itemPedestal.GetActiveButton();
			return true;
		case State.NeedItem:
			overlayTransition.Hide();
			itemRequirementTransition.Hide();
			m_stateMachine.SetState(State.TabVisible);
			UICamera.selectedObject = itemPedestal.GetActiveButton();
			// Unlike the other cases this falls through to the final return, which also returns
			// true.
			break;
		case State.DemoBlocked:
			overlayTransition.Hide();
			demoBlockedTransition.Hide();
			m_stateMachine.SetState(State.TabVisible);
			UICamera.selectedObject = itemPedestal.GetActiveButton();
			break;
		case State.TabVisible:
			// Back first closes an open info panel on the pedestal, and only closes the screen
			// when there is nothing left to dismiss.
			if (itemPedestal.infoButton.IsSelected && 
				UICamera.selectedObject == itemPedestal.infoButton.gameObject)
			{
				itemPedestal.infoButton.IsSelected = false;
			}
			else
			{
				Close();
			}

			return true;
		}
		
		return true;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		
		m_stateMachine.UpdateState();

		// A comment is due after noInteractionCommentTime without input or generalCommentTime
		// since the last one. Both timers reset even when an overlay suppresses the speech, so a
		// skipped comment is not retried the next frame.
		if (TimeSinceOpen - m_lastInteractTime > noInteractionCommentTime ||
		    TimeSinceOpen - m_lastCommentTime > generalCommentTime)
		{
			if (!overlayTransition.IsShowing)
			{
				commentBag.Speak();
			}

			m_lastInteractTime = TimeSinceOpen;
			m_lastCommentTime = TimeSinceOpen;
		}
	}

	#endregion

	#endregion
}
