using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shown only while a GUIWorldHubAnchor exists and the main camera is drawing; LateUpdate drives
/// OnShow, OnUpdate and OnHide from that.
/// </summary>
public class GUIWorldHub : Singleton<GUIWorldHub>
{
	[Header("Labels")]
	public UIPanel labelPanel;
	
	public float labelFadeInDuration = 0.5f;
	
	public float labelFadeOutDelay = 1.0f;
	
	public float labelFadeOutDuration = 0.5f;

	[Header("World Map")]
	public TextureResourceLoader mapTextureLoader;
	public GUITransition worldMapNewTransition;
	public GUITransition worldMapDiscountedTransition;
	
	[Header("Profile")]
	public UILabel rankLabel;
	public TextureResourceLoader profileTextureLoader;
	public GameObject easyDifficultyObject;
	public GameObject hardDifficultyObject;
	
	[Header("Arcade")]
	public TextureResourceLoader arcadeTextureLoader;
	
	[Header("Shop")]
	public UIPanel shopItemContainer;
	public UISprite shopItemSprite;
	public UITexture shopItemTexture;
	public TextureResourceLoader shopItemTextureLoader;
	public GUITransition shopItemSaleTransition;
	public GUITransition shopItemNewTransition;
	public UILabel coinCountLabel;
	
	public float shopItemBoosterChance = 0.2f;
	
	public float shopItemCycleDuration = 3.0f;
	
	public float shopItemTransitionOffset = 150.0f;
	
	public float shopItemTransitionDuration = 0.4f;

	public GoEaseType shopItemTransitionEaseInType = GoEaseType.QuintOut;

	public GoEaseType shopItemTransitionEaseOutType = GoEaseType.QuintIn;
	
	[System.Serializable]
	public class PhotoThumbnail
	{
		public Material material;
		public int ScreenshotId { get; set; }
	}
	
	[Header("Photos")]
	public PhotoThumbnail[] photos;
	
	[Header("News")]
	public UILabel newsCountLabel;
	
	[Header("Gift")]
	public GameObject giftPivot;
	public GUIButton giftButton;
	public GameObject giftNotAllowedObject;
	
	public GameObject hubButton;

	public Transform root;

	public Vector3 rootPositonOffset;

	public Animation interiorAnimation;
	
	Vector3 m_shopItemInitialPos;
	Texture[] m_initialPhotoTextures;
	
	bool m_isShowing;
	bool m_shouldKeepLabelsVisible = false;
	float m_labelFadeTimer = 0.0f;
	
	/// <summary>
	/// Must be called every frame to hold the labels up, because UpdateLabels clears the request at
	/// the end of each frame.
	/// </summary>
	public void KeepLabelsVisible()
	{
		m_shouldKeepLabelsVisible = true;
	}

	void UpdateGUI()
	{
		UpdatePhotos();
		UpdateNews();
		UpdateProfileImage();
		rankLabel.text = Singleton<RankManager>.Instance.CurrentRank.ToString();
		coinCountLabel.text = SaveGameManager.Coins.ToString("N0");

		OnlineManager.Instance.LoadNews();
		
		bool gift = false;
		giftPivot.SetActive(gift);
		giftButton.gameObject.SetActive(gift);
		if (gift)
		{
			GUIScreen.Get<GUIScreen_HubGift>().SetZoneId("cabin");
		}

		if (giftNotAllowedObject != null)
		{
			giftNotAllowedObject.SetActive(false);
		}
		
		Mission nextDiscountedOrNewMission = Singleton<MissionManager>.Instance.NextDiscountedOrNewMission;
		if (nextDiscountedOrNewMission != null)
		{
			bool discounted = nextDiscountedOrNewMission.IsDiscounted;
			worldMapDiscountedTransition.SetVisible(discounted);
			worldMapNewTransition.SetVisible(!discounted);
		}
		else
		{
			worldMapDiscountedTransition.Hide();
			worldMapNewTransition.Hide();
		}
	}
	
	void UpdatePhotos()
	{
		List<ScreenshotManager.Screenshot> screenshots = Singleton<ScreenshotManager>.Instance.Screenshots;
		
		// Walks screenshots from the last one back, so photo slot 0 gets the newest; slots beyond
		// the screenshot count get id 0.
		int screenshotIndex = screenshots.Count - 1;
		
		for (int i = 0; i < photos.Length; i++)
		{
			PhotoThumbnail thumbnail = photos[i];
			
			int screenshotId = 0;
			if (screenshotIndex >= 0)
			{
				screenshotId = screenshots[screenshotIndex--].screenshotId;
			}
			
			// Reloads only when the slot's id changed, unloading the old thumbnail first so each
			// loaded id is released once.
			if (screenshotId != thumbnail.ScreenshotId)
			{
				if (thumbnail.ScreenshotId != 0)
				{
					Singleton<ScreenshotManager>.Instance.UnloadThumbnailImage(thumbnail.material, thumbnail.ScreenshotId);
				}
				if (screenshotId != 0)
				{
					Singleton<ScreenshotManager>.Instance.LoadThumbnailImage(thumbnail.material, screenshotId);
				}
				else
				{
					// Id 0 means no screenshot, so the material gets back the texture captured in
					// Awake.
					thumbnail.material.mainTexture = m_initialPhotoTextures[i];
				}
				thumbnail.ScreenshotId = screenshotId;
			}
		}
	}

	void UpdateNews()
	{
		int newNewsCount = GUIScreen_HubNews.NewNewsCount;
		if (newNewsCount > 0)
		{
			newsCountLabel.text = newNewsCount.ToString();
			newsCountLabel.gameObject.SetActive(true);
		}
		else
		{
			newsCountLabel.gameObject.SetActive(false);
		}
	}

	void UpdateMapImage()
	{
		if (Mission.Instance == null)
		{
			return;
		}
		mapTextureLoader.TextureName = Mission.Instance.imageName;
	}
	
	void UpdateProfileImage()
	{
		ItemSet costumeSet = ItemManager.Instance.GetItemSet("costume");
		Item_Costume costume = costumeSet.EquippedItem as Item_Costume;
		if (costume == null)
		{
			return;
		}

		profileTextureLoader.TextureName = costume.CurrentImageName;
		easyDifficultyObject.SetActive(Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Easy);
		hardDifficultyObject.SetActive(Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Hard);
	}

	/// <summary>
	/// A discounted item is added five times in all, so it is five times as likely to be picked as
	/// a full-price one.
	/// </summary>
	void AddItemSetItems(string itemSetName, bool lockedOnly, Item currentItem, ref List<Item> items)
	{
		ItemSet set = ItemManager.Instance.GetItemSet(itemSetName);
		foreach (Item item in set.items)
		{
			if (item != currentItem && item.IsAvailable && (!lockedOnly || !item.Unlocked))
			{
				items.Add(item);
				if (item.IsDiscounted)
				{
					items.Add(item);
					items.Add(item);
					items.Add(item);
					items.Add(item);
				}
			}
		}
	}
	
	Item GetRandomItem(Item currentItem, bool lockedOnly)
	{
		List<Item> items = new List<Item>();
		AddItemSetItems("collection", lockedOnly, currentItem, ref items);
		AddItemSetItems("costume", lockedOnly, currentItem, ref items);
		AddItemSetItems("equipment", lockedOnly, currentItem, ref items);
		AddItemSetItems("vehicle", lockedOnly, currentItem, ref items);

		if (items.Count > 0)
		{
			return items[Random.Range(0, items.Count)];
		}
		return null;
	}
	
	Item GetRandomBooster(Item currentItem)
	{
		List<Item> items = new List<Item>();
		AddItemSetItems("booster", false, currentItem, ref items);
		// Removes only the first copy of the current booster; extra copies of a discounted one can
		// still make a repeat, which the caller then waits out.
		items.Remove(currentItem);

		if (items.Count > 0)
		{
			return items[Random.Range(0, items.Count)];
		}
		return null;
	}
	
	System.Collections.IEnumerator AnimateShopItem()
	{
		shopItemSprite.enabled = false;
		shopItemTexture.enabled = false;
		shopItemNewTransition.SnapHide();
		shopItemSaleTransition.SnapHide();

		Item item = null;
		Item nextItem = null;
		
		while (true)
		{
			// With the default 0.2, about one cycle in five tries a booster before falling back to
			// other items.
			if (Random.value <= shopItemBoosterChance)
			{
				nextItem = GetRandomBooster(item);
			}
			else
			{
				nextItem = GetRandomItem(item, true);
			}
			
			// If no locked item or booster is left, any available item is allowed so the preview
			// keeps cycling.
			if (nextItem == null)
			{
				nextItem = GetRandomItem(item, false);
			}
			
			// Picking the same item again, including null when nothing is available, waits a
			// second and retries instead of replaying the transition.
			if (nextItem == item)
			{
				yield return new WaitForSeconds(1.0f);
				continue;
			}
			
			// Skipped on the first pass, since nothing is on display to slide out yet.
			if (item)
			{
				shopItemNewTransition.Hide();
				shopItemSaleTransition.Hide();
				
				Go.to(shopItemContainer, shopItemTransitionDuration, new GoTweenConfig()
					.floatProp("alpha", 0.0f)
					.setEaseType(shopItemTransitionEaseOutType));
				
				GoTween hideTween = Go.to(shopItemContainer.transform, shopItemTransitionDuration, new GoTweenConfig()
					.localPosition(m_shopItemInitialPos + new Vector3(-shopItemTransitionOffset, 0.0f))
					.setEaseType(shopItemTransitionEaseOutType));

				yield return StartCoroutine(hideTween.waitForCompletion());
				
				shopItemSprite.enabled = false;
				shopItemTexture.enabled = false;
			}
			
			item = nextItem;
			
			shopItemTextureLoader.TextureName = item.iconName;
			// Uses the loaded texture when it is ready, otherwise falls back to an atlas sprite of
			// the same icon name.
			if (shopItemTextureLoader.IsLoaded)
			{
				shopItemTexture.enabled = true;
			}
			else
			{
				shopItemSprite.spriteName = item.iconName;
				shopItemSprite.enabled = true;
			}
			
			// Kills any unfinished hide tweens so they cannot fight the slide-in that starts from
			// the right offset.
			Go.killAllTweensWithTarget(shopItemContainer.transform);
			Go.killAllTweensWithTarget(shopItemContainer);

			shopItemContainer.alpha = 0.0f;
			shopItemContainer.transform.localPosition = m_shopItemInitialPos + new Vector3(shopItemTransitionOffset, 0.0f);
			
			Go.to(shopItemContainer, shopItemTransitionDuration, new GoTweenConfig()
				.floatProp("alpha", 1.0f)
				.setEaseType(shopItemTransitionEaseInType));
			
			GoTween showTween = Go.to(shopItemContainer.transform, shopItemTransitionDuration, new GoTweenConfig()
				.localPosition(m_shopItemInitialPos)
				.setEaseType(shopItemTransitionEaseInType));
			
			yield return StartCoroutine(showTween.waitForCompletion());
			
			// Sale takes priority over new; only one badge is shown.
			if (item.IsDiscounted)
			{
				shopItemSaleTransition.Show();
			}
			else if (item.IsNew)
			{
				shopItemNewTransition.Show();
			}
			
			yield return new WaitForSeconds(shopItemCycleDuration);
		}
	}
	
	void UpdateLabels()
	{
		if (m_shouldKeepLabelsVisible)
		{
			if (!labelPanel.gameObject.activeSelf)
			{
				labelPanel.gameObject.SetActive(true);
				m_labelFadeTimer = 0.0f;
			}
			
			// The timer is capped at fade-in plus delay, so after release it counts down through
			// the delay at full alpha before fading. With 0.5 and 1.0 it caps at 1.5: one second
			// at alpha 1, then a 0.5 s fade.
			m_labelFadeTimer = Mathf.Min(m_labelFadeTimer + Time.deltaTime, labelFadeInDuration + labelFadeOutDelay);
			GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(GoEaseType.CubicInOut);
			float r = easeFunc(Mathf.Min(labelFadeInDuration, m_labelFadeTimer), 0, 1, labelFadeInDuration);
			
			labelPanel.alpha = Mathf.Lerp(0.0f, 1.0f, r);
		}
		else if (m_labelFadeTimer > 0.0f)
		{
			m_labelFadeTimer -= Time.deltaTime;
			if (m_labelFadeTimer <= 0.0f)
			{
				// Reached only after the fade-out; the panel is switched off instead of being kept
				// at zero alpha.
				labelPanel.gameObject.SetActive(false);
			}
			else if (m_labelFadeTimer < labelFadeOutDuration)
			{
				GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(GoEaseType.CubicInOut);
				float r = easeFunc(m_labelFadeTimer, 0, 1, labelFadeOutDuration);
				
				labelPanel.alpha = Mathf.Lerp(0.0f, 1.0f, r);
			}
			else
			{
				labelPanel.alpha = 1.0f;
			}
		}
		
		m_shouldKeepLabelsVisible = false;
	}
	
	void OnHubScreenOpening(GUIScreen screen)
	{
		UpdateGUI();
	}
	
	void OnTitleScreenOpening (GUIScreen screen)
	{
		hubButton.SetActive(true);
	}
	
	void OnTitleScreenClosing (GUIScreen screen)
	{
		hubButton.SetActive(false);
	}

	void OnNewsItemsChanged(OnlineClient.Result result)
	{
		UpdateNews();
	}

	void OnSaveGameSynchronised()
	{
		UpdateGUI();
	}
	
	void OnGiftClicked(GUIButton button)
	{
		AnalyticsManager.SendEvent("cabin_gift_clicked");
	}
	
	void OnShow()
	{
		m_isShowing = true;
		
		root.gameObject.SetActive(true);

		GUIScreen_Title titleScreen = GUIScreen.Get<GUIScreen_Title>();
		if (titleScreen.enableWorldHub)
		{
			hubButton.SetActive(titleScreen.IsOpen);
			titleScreen.Opening += OnTitleScreenOpening;
			titleScreen.Closing += OnTitleScreenClosing;
		}
		else
		{
			hubButton.SetActive(false);
		}
		
		GUIScreen.Get<GUIScreen_Hub>().Opening += OnHubScreenOpening;
		OnlineManager.Instance.NewsItemsLoaded += OnNewsItemsChanged;
		SaveGameManager.Synchronised += OnSaveGameSynchronised;
		giftButton.Clicked += OnGiftClicked;
		
		labelPanel.gameObject.SetActive(false);
		// Started by name so OnHide can stop it with StopCoroutine by the same string.
		StartCoroutine("AnimateShopItem");

		UpdateGUI();
	}
	
	void OnUpdate()
	{
		Transform anchor = GUIWorldHubAnchor.Instance.transform;
		root.transform.position = anchor.position + rootPositonOffset;

		UpdateLabels();
		UpdateMapImage();
	}

	void OnHide()
	{
		m_isShowing = false;
		
		root.gameObject.SetActive(false);

		// Unsubscribes even when OnShow never subscribed to the title screen, which has no effect
		// on the event.
		GUIScreen.Get<GUIScreen_Title>().Opening -= OnTitleScreenOpening;
		GUIScreen.Get<GUIScreen_Title>().Closing -= OnTitleScreenClosing;
		GUIScreen.Get<GUIScreen_Hub>().Opening -= OnHubScreenOpening;

		OnlineManager.Instance.NewsItemsLoaded -= OnNewsItemsChanged;
		SaveGameManager.Synchronised -= OnSaveGameSynchronised;
		giftButton.Clicked -= OnGiftClicked;

		StopCoroutine("AnimateShopItem");
		shopItemSprite.enabled = false;
		shopItemNewTransition.SnapHide();
		shopItemSaleTransition.SnapHide();
	}

	protected override void Awake()
	{
		base.Awake();
		m_shopItemInitialPos = shopItemContainer.transform.localPosition;
		
		m_initialPhotoTextures = new Texture[photos.Length];
		for (int i = 0; i < photos.Length; i++)
		{
			m_initialPhotoTextures[i] = photos[i].material.mainTexture;
		}
	}

	void Start()
	{
		root.gameObject.SetActive(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	void OnDisable()
	{
		// Makes sure the handlers are removed and the coroutine is stopped if the object is
		// disabled while shown.
		if (m_isShowing)
		{
			OnHide();
		}
	}
	
	void LateUpdate()
	{
		// Showing follows both the anchor being present and the main camera drawing; when either
		// is lost the hub hides.
		if (GUIWorldHubAnchor.Instance != null && MainCamera.Instance.IsDrawingEnabled)
		{
			if (!m_isShowing)
			{
				OnShow();
			}
			OnUpdate();
		}
		else if (m_isShowing)
		{
			OnHide();
		}
	}
}
