using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GUI representation of a Item.
/// </summary>
public class GUIShopItemPedestal : MonoBehaviour
{
	#region Constant and Static Data
	/// <summary>
	/// Pedestal lifecycle: Closed until the shop opens, then ReadyToLoadItem -&gt; LoadingItem
	/// -&gt; ShowingItem -&gt; ItemVisible, with BuyingItem during a purchase and HidingItem before
	/// the next item loads. Item changes are only acted on in ReadyToLoadItem and ItemVisible;
	/// other states leave the request queued.
	/// </summary>
	private enum State
	{
		Closed = 0,
		ReadyToLoadItem,
		LoadingItem,
		ShowingItem,
		ItemVisible,
		BuyingItem,
		HidingItem,
	}
	#endregion

	#region Inspector Variables
	[Header("Model")]
	public Transform modelNode;	
	public UIWidget modelEffectsWidget;
	public GameObject modelShowEffect;
	public Transform modelOffsetNode;
	public Transform modelRotationNode;
	public GUIDragProxy modelDragProxy;
	public ModelMesh.ModelEvent shopEvent = null;
	public ModelMesh.ModelEvent lockedEvent = null;
	public ModelMesh.ModelEvent unlockedEvent = null;
	public GameObject lockedObject;
	public ParticleSystem lockedParticles;
	public Renderer iceCubeRenderer;
	public Transform modelExtrasScaleNode;
	public Transform shadowScaleNode;
	public SpriteRenderer shadowSprite;
	public float modelScale = 1f;
	public float modelLoadTimeout = 0.5f;
	public float modelShowDuration = 0.5f;
	public float modelHideDuration = 0.5f;
	public Vector3 modelEnterPosition = new Vector3(0f, +2000f);
	public Vector3 modelExitPosition = new Vector3(0f, -2000f);
	public float modelOffsetTransitionDuration = 0.75f;
	public GoEaseType modelOffsetTransitionEaseType = GoEaseType.SineOut;
	public float modelRotationFilter = 30f;
	public float modelRotationSpeedFilter = 5f;
	public float modelRotationCumulativeDecay = 100f;
	public float modelRotationCumulativeDizzyhreshold = 360f;
	public float modelDragSensitivity = 360f;
	public Color shadowShowColour = new Color(0f, 0f, 0f, 1f);
	public Color shadowHideColour = new Color(0f, 0f, 0f, 0f);
	public FXEmissionController modelUnlockedEffectsPrefab;
	public FXEmissionController modelSelectedEffectsPrefab;
	public FXEmissionController modelBoosterAddEffectsPrefab;
	public GameObject buyEffect;

	[Header("Audio")]
	public AudioSourceSettings audioSourceSettings;
	public Sound coinRainLoop;
	public Sound coinRainCompleteSound;
    public Sound[] iceHitSounds;

	[Header("Buy Animation")]
	public FloatRange buyCoinRainCountRange = new FloatRange(200f, 10000f);
	public FloatRange buyCoinRainDurationRange = new FloatRange(2f, 6f);
	public FloatRange buyModelScaleIncreaseRange = new FloatRange(1.1f, 1.2f);
	public Vector3Range buyModelShakeRange = new Vector3Range(-3f, -3f, -3f, 3f, 3f, 3f);
	public FloatRange buyIceCubeCutoffRange = new FloatRange(1f, 0.1f);
	public FloatRange iceHitSoundVolume = new FloatRange(0.6f, 1f);
	public FloatRange iceHitSoundInterval = new FloatRange(0.15f, 0.25f);

	[Header("Description")]
	public GUITransition descriptionTransition;
	public Transform descriptionContainer;
	public UIWidget descriptionBackground;
	public int descriptionBackgroundTopPadding = 100;
	public int baseDescriptionOffset = 100;
	public int descriptionHeaderHeight = 140;
	public UILabel nameLabel;
	public int nameLabelDescriptionOffset = 0;
	public GameObject positiveStatObject;
	public UILabel descriptionLabel;
	public int descriptionLabelMaxHeight = 160;

	[Header("Boosters")]
	public UIWidget boosterCountContainer;
	public int boosterCountContainerHeight = 140;
	public GUIElementList boosterCountList;
	public UILabel boosterCountMaxLabel;
	public Color boosterCountMaxActiveColour = Color.green;
	public Color boosterCountMaxInactiveColour = new Color(0.17f, 0.17f, 0.17f, 1f);
	public GameObject boosterFullContainer;

	public GameObject buyContainer;
	public UILabel costLabel;
	public GUIButton buyButton;
	
	public GameObject buyDiscountedContainer;
	public UILabel costDiscountedLabel;
	public UILabel costNormalLabel;
	public GUIButton buyDiscountedButton;

	public GameObject selectContainer;
	public GUIButton selectButton;
	public GameObject selectedContainer;

	public GameObject lockedContainer;
	public GUIButton lockedButton;
	public GameObject lockedDefaultContainer;
	public GameObject lockedRankContainer;
	public UILabel lockedRankLabel;
	public GameObject lockedItemContainer;
	public UISprite lockedItemSprite;

	[Header("Products")]
	public GameObject buyProductContainer;
	public GUIButton buyProductButton;
	public GameObject buyProductDefaultContainer;
	public GameObject buyProductCostContainer;
	public UILabel buyProductCostLabel;
	public UILabel buyProductCurrencyLabel;
	public GameObject buyDiscountedProductContainer;
	public GUIButton buyDiscountedProductButton;
	public GameObject buyDiscountedProductDefaultContainer;
	public GameObject buyDiscountedProductCostContainer;
	public UILabel buyDiscountedProductCostLabel;
	public UILabel buyDiscountedProductCurrencyLabel;
	public GameObject productUnlockedContainer;

	[Header("More Info")]
	public GUIButton infoButton;
	public UISprite infoButtonDirectionSprite;
	public string infoButtonExpandSpriteName = "gui_icon_bw_tab_up";
	public string infoButtonCollapseSpriteName = "gui_icon_bw_tab_down";
	public int infoButtonLabelOffset = 75;
	public GUITransition infoTransition;
	public UIWidget infoWindow;
	public int infoWindowMaxHeight = 900;
	public int infoWindowElementPadding = 10;
	public int infoWindowTopPadding = 20;
	public float infoExpandDuration = 0.3f;
	public float infoContractDuration = 0.3f;
	public GoEaseType infoExpandContractEaseType = GoEaseType.ExpoOut;

	[Header("Star Count")]
	public GameObject starCountContainer;
	public PrefabReference starRef;
	public int starCountHeight = 120;

	[Header("Stats")]
	public GameObject statDetailsContainer;
	public GUIElementList statDetailsList;
	public int statDetailsContainerPadding = 20;

	[Header("Flavour text")]
	public GameObject flavourTextContainer;
	public UILabel flavourTextLabel;
	public int minFlavourTextHeight = 200;

	[Header("Collection Contents")]
	public GameObject collectionInfoContainer;
	public UILabel collectionContentsLabel;
	public UILabel collectionValueLabel;
	public UISprite collectionCoinSprite;
	public int collectionContainerBaseHeight = 300;
	public int collectionContentsLabelMaxHeight = 350;

	[Header("Collection Button")]
	public GameObject collectionContainer;
	public GUIButton collectionButton;
	public UISprite collectionIconSprite;
	public UILabel collectionNameLabel;
	public GameObject collectionDiscountedObject;
	public int collectionContainerHeight = 200;
	#endregion

	#region Events
	public Action<Item_Product> StartedProductPurchase;
	public Action<Item_Collection> CollectionBuyRequiresConfirm;
	public Action<Item_Collection> CollectionPurchased;
	public Action<Item> ItemPurchased;
	public Action<string> ItemPurchaseFailed;
	public Action<Item, Item> ItemEquipped;
	public Action NeedMoreCoins;
	public Action NeedRank;
	public Action<Item, Item_Collection> NeedItem;
	public Action UserInteracted;
	public Action NavigateLeft;
	#endregion

	#region Member Variables
	private State m_state = State.Closed;
	private float m_stateStartTime;
	private Item m_currentItem;
	private Item m_queuedItem;
	private GUIModel m_currentItemModelInstance;
	private bool m_useIdleAnimations;
	private Bounds m_currentItemModelBounds;
	private FXEmissionController m_currentModelEffects;
	private bool m_isDraggingModel;
	private float m_modelRotation;
	private float m_modelRotationTarget;
	private float m_modelRotationSpeed;
	private float m_modelRotationCumulative;
	private AudioSource m_audio;
	private bool m_shouldShowRankUp;
	private bool m_isInfoExpanded;
	private int m_infoHiddenDescriptionOffset;
	#endregion

	#region Public
	/// <summary>
	/// Input stays locked for a whole purchase and for the pending rank-up transition, so
	/// navigation cannot change the item mid-sequence.
	/// </summary>
	public bool LockUserInput { get { return (m_state == State.BuyingItem || m_shouldShowRankUp); } }
	public bool AutoSelectMainButtonOnShowItem { get; set; }

	/// <summary>
	/// Subscribes to store results only while the shop is open; OnShopClosing removes the same
	/// handlers, so each open must be paired with a close to avoid duplicate callbacks.
	/// </summary>
	public void OnShopOpened()
	{
		StoreManager.Instance.OnPurchaseProductSucceeded += OnPurchaseProductSucceeded;
		StoreManager.Instance.OnPurchaseProductFailed += OnPurchaseProductFailed;
		// An item selected before the shop opened is still queued and is loaded here.
		SetState(State.ReadyToLoadItem);
		ProcessItemQueue();
	}

	public void OnShopClosing()
	{
		StoreManager.Instance.OnPurchaseProductSucceeded -= OnPurchaseProductSucceeded;
		StoreManager.Instance.OnPurchaseProductFailed -= OnPurchaseProductFailed;
		if (m_currentModelEffects)
		{
			m_currentModelEffects.Despawn();
			m_currentModelEffects = null;
		}
		m_shouldShowRankUp = false;
		SetState(State.Closed);
	}

	public void SelectItem(Item item)
	{
		// HidingItem is allowed through even for the current item, because m_currentItem still
		// points at it until the unload runs.
		if (item != m_currentItem || m_state == State.HidingItem)
		{
			m_queuedItem = item;
			ProcessItemQueue();
			if (UserInteracted != null)
				UserInteracted();
		}
	}

	/// <summary>
	/// Order sets the priority when several buttons are active: the collection button wins, then
	/// coin buy, discounted buy, equip, locked and the product buttons. Returns null when no main
	/// button is visible.
	/// </summary>
	public GameObject GetActiveButton()
	{
		if (collectionButton.gameObject.activeInHierarchy)
			return collectionButton.gameObject;
		else if (buyButton.gameObject.activeInHierarchy)
			return buyButton.gameObject;
		else if (buyDiscountedButton.gameObject.activeInHierarchy)
			return buyDiscountedButton.gameObject;
		else if (selectButton.gameObject.activeInHierarchy)
			return selectButton.gameObject;
		else if (lockedButton.gameObject.activeInHierarchy)
			return lockedButton.gameObject;
		else if (buyProductButton.gameObject.activeInHierarchy)
			return buyProductButton.gameObject;
		else if (buyDiscountedProductButton.gameObject.activeInHierarchy)
			return buyDiscountedProductButton.gameObject;
		return null;
	}
	#endregion

	#region Private
	/// <summary>
	/// Takes the queued item when the state allows it. From ReadyToLoadItem it loads at once; from
	/// ItemVisible it hides the current item first, and HidingItem calls back here once the hide
	/// tween has had time to finish. In any other state the item stays queued until a later
	/// transition calls this again.
	/// </summary>
	private void ProcessItemQueue()
	{
		if (!m_queuedItem)
			return;

		// Reselecting the shown item is dropped, unless that item is being hidden, in which case
		// it must be queued so it loads again after the hide.
		if (m_currentItem == m_queuedItem && m_state != State.HidingItem)
		{
			m_queuedItem = null;
			return;
		}
				
		if (m_state == State.ReadyToLoadItem)
		{
			LoadQueuedItem();
		}
		else if (m_state == State.ItemVisible)
		{
			HideCurrentItem();
		}
	}
	
	/// <summary>
	/// Tweens the model out and sets HidingItem; the model and bundle references are only released
	/// in UpdateState after modelHideDuration has passed.
	/// </summary>
	private void HideCurrentItem()
	{
		descriptionTransition.Hide();
		infoTransition.Hide();

		// Killing tweens first stops a still-running show tween from fighting the hide tween on
		// the same node.
		Go.killAllTweensWithTarget(modelNode);
		Go.killAllTweensWithTarget(shadowSprite);
		Go.to(modelNode, modelHideDuration, new GoTweenConfig()
			.scale(Vector3.zero)
			.localPosition(modelExitPosition)
			.setEaseType(GoEaseType.ExpoOut));
		Go.to(shadowSprite, modelHideDuration, new GoTweenConfig()
			.colorProp("color", shadowHideColour)
			.setEaseType(GoEaseType.ExpoOut));

		if (lockedObject.activeSelf)
		{
			lockedParticles.Clear(true);
			lockedParticles.Stop(true);
		}

		if (m_currentModelEffects)
		{
			m_currentModelEffects.DisableEmissionAndDespawn();
			m_currentModelEffects = null;
		}

		SetState(State.HidingItem);
	}

	/// <summary>
	/// Drops this pedestal's reference on the preview bundles; it pairs with the AddReference in
	/// LoadQueuedItem, so each loaded item must be unloaded exactly once.
	/// </summary>
	private void UnloadCurrentItem()
	{
		if (m_currentItemModelInstance)
		{
			GameObject.Destroy(m_currentItemModelInstance.gameObject);
			m_currentItemModelInstance = null;
		}

		if (m_currentItem)
		{
			BundleManager.Instance.RemoveReference(m_currentItem.previewBundles, this);
			m_currentItem = null;
		}
	}

	/// <summary>
	/// The bundle reference is taken before the model is instantiated so its assets stay loaded
	/// while it is shown. The model starts at modelEnterPosition and is tweened in once LoadingItem
	/// finishes.
	/// </summary>
	private void LoadQueuedItem()
	{
		m_currentItem = m_queuedItem;
		m_queuedItem = null;

		BundleManager.Instance.AddReference(m_currentItem.previewBundles, this);

		SetupItemModel();
		SetupItemDetails();

		modelNode.localPosition = modelEnterPosition;
		Go.killAllTweensWithTarget(modelNode);

		SetState(State.LoadingItem);
	}

	/// <summary>
	/// When the item has no model, m_currentItemModelInstance is left unset, yet SetupItemDetails
	/// uses the instance without checking it.
	/// </summary>
	private void SetupItemModel()
	{
		if (m_currentItem.model)
		{
			m_currentItemModelInstance = TransformUtils.Instantiate(m_currentItem.model, modelNode) as GUIModel;
			m_currentItemModelInstance.transform.localScale = Vector3.one * modelScale;

			m_currentItemModelBounds = m_currentItemModelInstance.localBounds;

			Go.killAllTweensWithTarget(modelOffsetNode);
			Go.to(modelOffsetNode, modelOffsetTransitionDuration, new GoTweenConfig()
				.localPosition(m_currentItemModelInstance.pivotOffset)
				.setEaseType(modelOffsetTransitionEaseType));
		}
	}

	/// <summary>
	/// Rebuilds all labels, buttons and effects from the current item's state. It is also called
	/// after buying, equipping and product purchases so the display shows the new unlocked,
	/// equipped or count state.
	/// </summary>
	public void SetupItemDetails()
	{
		Item item = m_currentItem;

		// Set name.
		GUIUtils.SetTerm(nameLabel, item.displayName);

		// Set description.
        positiveStatObject.SetActive(item.statLines.Length > 0);
		// ResizeHeight is used first to measure the full text height; the label then switches to
		// ShrinkContent and is capped at descriptionLabelMaxHeight, so long text shrinks instead
		// of overflowing.
		descriptionLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
		descriptionLabel.text = item.Description;
		int descriptionHeight = (int)descriptionLabel.printedSize.y;
		descriptionLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
		descriptionLabel.height = Mathf.Min(descriptionHeight, descriptionLabelMaxHeight);


		// Determine behaviour.
		bool isLocked = false;
		bool isSelected = false;
		bool isEquipable = false;
		bool isPurchasable = false;
		bool meetsRankRequirement = true;

		bool isDiscountActive = item.IsDiscounted;

		bool isProduct = false;
		bool doesProductPurchase = false;
		bool isProductUnlocked = false;

		bool showBoosterCount = false;
		int boosterCount = 0;
		int boosterMaximum = 0;
		bool boosterIsFull = false;

		bool showManifest = false;

		int containerHeight = 0;
		if (item is Item_Booster)
		{
			Item_Booster booster = item as Item_Booster;
			containerHeight += boosterCountContainerHeight;

			boosterMaximum = booster.maxCount;
			boosterCount = booster.CurrentCount;
			// A booster can be bought while below its maximum; with maxCount 3 and 3 owned, the
			// buy button hides and the full marker shows.
			isPurchasable = (boosterCount < boosterMaximum);

			boosterCountList.ClearElements();
			for (int boosterIndex = 0; boosterIndex < boosterMaximum; ++boosterIndex)
			{
				var element = boosterCountList.AddElement<GUIElement_CommonToggleSprite>();
				element.SetToggled(boosterIndex < boosterCount, false);
			}
			boosterCountList.UpdateElementPositions();
			showBoosterCount = true;
			boosterIsFull = (boosterCount >= boosterMaximum);
            boosterCountMaxLabel.color = boosterIsFull ? boosterCountMaxActiveColour : boosterCountMaxInactiveColour;
		}
		else if (item is Item_ChallengeStar)
		{
			isLocked = false;
			isPurchasable = true;
		}
		else if (item is Item_ConsumableProduct)
		{
			isProduct = true;
			doesProductPurchase = true;
			isLocked = false;

			Item_Product product = item as Item_Product;
			isProductUnlocked = product.CanBePurchased;
		}
		else if (item is Item_NonConsumableProduct)
		{
			Item_NonConsumableProduct product = item as Item_NonConsumableProduct;
			isProduct = true;
			isLocked = !product.Unlocked;
			doesProductPurchase = isLocked;
			isProductUnlocked = product.CanBePurchased;
		}
		else
		{
			var itemSet = ItemManager.Instance.GetItemSet(item);
			isSelected = itemSet.canEquipItems && (itemSet.EquippedItem == item);
			if (item.Unlocked)
			{
				isPurchasable = false;
				isEquipable = itemSet.canEquipItems;
			}
			else
			{
				// A locked item with cost 0 is not purchasable, so it falls through to the locked
				// button.
				isPurchasable = (item.CurrentCost > 0);
				// Rank and prerequisite item are checked only for enabling the buy button here;
				// OnBuyClick checks them again and sends the player to the matching prompt.
				meetsRankRequirement = RankManager.Instance.CurrentRank >= item.requirements.rank && (item.requirements.item == null || item.requirements.item.Unlocked);
				isLocked = true;
				showManifest = ((item.collections != null) && (item.collections.Length > 0));
			}
		}

		// Set Booster Count
		m_infoHiddenDescriptionOffset = baseDescriptionOffset + containerHeight + (int)descriptionLabel.printedSize.y + descriptionHeaderHeight;
		Go.killAllTweensWithTarget(descriptionContainer);
		descriptionContainer.localPosition = new Vector3(0f, m_infoHiddenDescriptionOffset);

		if (showBoosterCount)
		{
			boosterCountContainer.gameObject.SetActive(true);

			Vector3 boosterCountpPosition = descriptionLabel.transform.localPosition;
			boosterCountpPosition.y -= (int)descriptionLabel.printedSize.y + boosterCountContainerHeight;
			boosterCountContainer.transform.localPosition = boosterCountpPosition;
		}
		else
		{
			boosterCountContainer.gameObject.SetActive(false);
		}
		boosterFullContainer.SetActive(boosterIsFull);

		// Set locked state.
		lockedContainer.SetActive(isLocked && !isPurchasable && !isProduct);
		if (lockedContainer.activeSelf)
		{
			// Only one locked sub-panel shows. A missing rank wins over a missing item, and the
			// default panel shows when both requirements are already met.
			bool hasRankRequirement = (RankManager.Instance.CurrentRank >= item.requirements.rank);
			bool hasItemRequirement = (item.requirements.item == null || item.requirements.item.Unlocked);
			lockedDefaultContainer.SetActive(hasRankRequirement && hasItemRequirement);
			lockedRankContainer.SetActive(!hasRankRequirement);
			lockedItemContainer.SetActive(hasRankRequirement && !hasItemRequirement);
			if (item.requirements.rank > 0)
				lockedRankLabel.text = item.requirements.rank.ToString();
			if (item.requirements.item != null)
				lockedItemSprite.spriteName = item.requirements.item.iconName;
		}

		// Set locked effects and particles.
		bool lockedEffects = isLocked && !isProduct;
		lockedObject.SetActive(lockedEffects);
		if (lockedEffects)
			lockedParticles.Play(true);

		// Set scale for any extras to be scaled with the model.
		modelExtrasScaleNode.localScale = m_currentItemModelBounds.extents;
		shadowScaleNode.localScale = m_currentItemModelBounds.extents;

		// Set model effects and behaviours.
		m_currentItemModelInstance.SetEffectsEnabled(!lockedEffects);
		m_currentItemModelInstance.SetLookAtEnabled(!lockedEffects);

		// Set animation state.
		if ((item is Item_Collection) || lockedEffects)
		{
			m_useIdleAnimations = false;
		}
		else
		{
			m_currentItemModelInstance.SetInteger("idle", lockedEffects ? 0 : 1);
			m_useIdleAnimations = true;
		}

		// Send model events
		m_currentItemModelInstance.SendEvents(new[] { shopEvent });
		if (lockedEffects)
			m_currentItemModelInstance.SendEvents(new[] { lockedEvent });
		else
			m_currentItemModelInstance.SendEvents(new[] { unlockedEvent });

		// Set select state.
		selectedContainer.SetActive(isSelected);
		selectContainer.SetActive(!isSelected && isEquipable);

		// Set purchase state.
		buyContainer.SetActive(isPurchasable && !isDiscountActive);
		buyDiscountedContainer.SetActive(isPurchasable && isDiscountActive);
		if (isPurchasable)
		{
			if (isDiscountActive)
			{
				// The button stays visible but disabled when coins or rank fall short.
				buyDiscountedButton.IsDisabled = ((SaveGameManager.Coins < item.CurrentCost) || !meetsRankRequirement);
				costDiscountedLabel.text = item.CurrentCost.ToString("N0");
				costNormalLabel.text = item.cost.ToString("N0");
			}
			else
			{
				buyButton.IsDisabled = ((SaveGameManager.Coins < item.CurrentCost) || !meetsRankRequirement);
				costLabel.text = item.CurrentCost.ToString("N0");
			}
		}

		// Set product state.
		buyProductContainer.SetActive(isProduct && doesProductPurchase && !isDiscountActive);
		buyDiscountedProductContainer.SetActive(isProduct && doesProductPurchase && isDiscountActive);
		// The unlocked marker covers owned non-consumable products: isLocked is false, so no
		// purchase button shows.
		productUnlockedContainer.SetActive(isProduct && !doesProductPurchase && !isLocked);
        if (buyProductContainer.activeSelf)
        {
			Item_Product product = item as Item_Product;
			// With no localized store price yet, the default container shows instead of an empty
			// cost.
			if (!string.IsNullOrEmpty(product.CurrentCostString))
			{
				buyProductDefaultContainer.SetActive(false);
				buyProductCostContainer.SetActive(true);
				buyProductCostLabel.text = product.CurrentCostString;
				buyProductCurrencyLabel.text = product.CurrentCurrencyString;
			}
			else
			{
				buyProductDefaultContainer.SetActive(true);
				buyProductCostContainer.SetActive(false);
			}
            buyProductButton.IsDisabled = !isProductUnlocked;
        }
        else if (buyDiscountedProductContainer.activeSelf)
        {
			Item_Product product = item as Item_Product;
			if (!string.IsNullOrEmpty(product.CurrentCostString))
			{
				buyDiscountedProductDefaultContainer.SetActive(false);
				buyDiscountedProductCostContainer.SetActive(true);
				buyDiscountedProductCostLabel.text = product.CurrentCostString;
				buyDiscountedProductCurrencyLabel.text = product.CurrentCurrencyString;
			}
			else
			{
				buyDiscountedProductDefaultContainer.SetActive(true);
				buyDiscountedProductCostContainer.SetActive(false);
			}
            buyDiscountedProductButton.IsDisabled = !isProductUnlocked;
        }

		// Apply selected effect.
		if (m_currentModelEffects)
			m_currentModelEffects.DisableEmissionAndDespawn();
		if (isSelected)
		{
			m_currentModelEffects = GUIUtils.Instantiate<FXEmissionController>(modelSelectedEffectsPrefab, modelEffectsWidget, true, true);
		}
		else if (!isLocked)
		{
			m_currentModelEffects = GUIUtils.Instantiate<FXEmissionController>(modelUnlockedEffectsPrefab, modelEffectsWidget, true, true);
		}
		else
		{
			m_currentModelEffects = null;
		}

		// Setup info section.
		SetupItemInfo();
	}

	/// <summary>
	/// Lays out the optional info sections, stacking them downward in this order: flavour text,
	/// stats, collection contents, stars, collection button. The window height is the sum of the
	/// visible sections.
	/// </summary>
	private void SetupItemInfo()
	{
		Item item = m_currentItem;

		// Make sure the info is collapsed.
		infoTransition.SnapShow();

		// Setup all the info sections.
		int totalVisibleSections = 0;
		float starInfoHeight = 0f;
		float statInfoSectionHeight = 0f;
		float flavourTextHeight = 0f;
		float collectionInfoSectionHeight = 0f;
		float collectionInfoHeight = 0f;

		// Star count.
		if (item.challenges.Count > 0)
		{
			int currentStarCount = item.CurrentStars;
			int maximumStarCount = item.MaxStars;

			starCountContainer.SetActive(true);
			starRef.GetInstance<GUIElement_CommonStar>().Setup(currentStarCount, maximumStarCount);
			starInfoHeight = starCountHeight;
			++totalVisibleSections;
		}
		else
		{
			starCountContainer.SetActive(false);
		}

		// Flavour text.
		if (!string.IsNullOrEmpty(item.flavourText))
		{
			flavourTextContainer.SetActive(true);
			// The text is cleared before the term is set so printedSize reflects only the new
			// item's text.
			flavourTextLabel.text = string.Empty;
			flavourTextLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
			GUIUtils.SetTerm(flavourTextLabel, item.flavourText);
			flavourTextHeight = flavourTextLabel.printedSize.y + infoWindowElementPadding;
			++totalVisibleSections;
		}
		else
		{
			flavourTextContainer.SetActive(false);
		}

		// Stats.
		if (item.statLines.Length > 0)
		{
			statDetailsContainer.SetActive(true);
			
			// Add positive stats.
			statDetailsList.ClearElements();
			foreach (var statLine in item.statLines)
			{
				GUIElement_ShopItemStat element = statDetailsList.AddElement<GUIElement_ShopItemStat>();
				GUIUtils.SetTerm(element.descriptionLabel, statLine);
				element.iconSprite.spriteName = element.positiveIconSpriteName;
				element.descriptionLabel.ApplyTheme(element.positiveLabelTheme);
			}
			
			// Add negative stats.
			foreach (var negativeStatLine in item.negativeStatLines)
			{
				GUIElement_ShopItemStat element = statDetailsList.AddElement<GUIElement_ShopItemStat>();
				GUIUtils.SetTerm(element.descriptionLabel, negativeStatLine);
				element.iconSprite.spriteName = element.negativeIconSpriteName;
				element.descriptionLabel.ApplyTheme(element.negativeLabelTheme);
			}
			
			statDetailsList.UpdateElementPositions();

			// The list offset grows in negative y, hence the negation to get a positive height.
			statInfoSectionHeight = (-statDetailsList.AccumulatedSizeOffset.y) + statDetailsContainerPadding + infoWindowElementPadding;
			++totalVisibleSections;
		}
		else
		{
			statDetailsContainer.SetActive(false);
		}

		// Manifest.
		if (item is Item_Collection)
		{
			Item_Collection collection = item as Item_Collection;
			collectionInfoContainer.SetActive(true);

			string contentsTerm = string.Empty;
			int totalValue = 0;
			foreach (var containedItem in collection.items)
			{
				if (!string.IsNullOrEmpty(contentsTerm))
					contentsTerm += ", ";
				contentsTerm += GUIUtils.GetTermTranslation(containedItem.displayName);
				totalValue += containedItem.CurrentCost;
			}

			collectionContentsLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
			collectionContentsLabel.text = contentsTerm;
			// Long contents lists are capped at collectionContentsLabelMaxHeight and shrunk to
			// fit.
			if (collectionContentsLabel.height >= collectionContentsLabelMaxHeight)
			{
				collectionContentsLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
				collectionContentsLabel.height = collectionContentsLabelMaxHeight;
			}
			collectionValueLabel.text = totalValue.ToString("N0");
			collectionCoinSprite.UpdateAnchors();

			collectionInfoSectionHeight = (collectionContentsLabel.height + collectionContainerBaseHeight + infoWindowElementPadding);
			++totalVisibleSections;
		}
		else
		{
			collectionInfoContainer.SetActive(false);
		}

		// Collection.
		if (!item.Unlocked && (item.collections != null) && (item.collections.Length > 0))
		{
			Item_Collection collection = item.collections[0];
			collectionContainer.SetActive(true);

			collectionIconSprite.spriteName = collection.iconName;
			GUIUtils.SetTerm(collectionNameLabel, collection.displayName);
			collectionDiscountedObject.SetActive(collection.IsDiscounted);

			collectionInfoHeight = collectionContainerHeight;
			++totalVisibleSections;
		}
		else
		{
			collectionContainer.SetActive(false);
		}

		// Set total size.
		if (totalVisibleSections > 0)
		{
			float totalSize = starInfoHeight + flavourTextHeight + statInfoSectionHeight + collectionInfoSectionHeight + collectionInfoHeight;

			// Remove any description if the text is too long.
			if (totalSize > infoWindowMaxHeight && flavourTextHeight > 0f)	// Only works with description right now.
			{
				int flavourTextLabelSpace = (int)(flavourTextHeight - (totalSize - infoWindowMaxHeight));
				totalSize -= flavourTextHeight;
				if (flavourTextLabelSpace >= (infoWindowElementPadding + minFlavourTextHeight))
				{
					flavourTextLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
					flavourTextLabel.height = flavourTextLabelSpace - infoWindowElementPadding;
					flavourTextHeight = flavourTextLabel.printedSize.y + infoWindowElementPadding;
					totalSize += flavourTextHeight;
				}
				else
				{
					flavourTextHeight = 0f;
					flavourTextContainer.SetActive(false);
				}
			}

			infoWindow.height = (int)totalSize;
			// The window sits above the description by its own height, so its top edge stays at a
			// fixed offset.
			infoWindow.transform.localPosition = new Vector3(0f, baseDescriptionOffset + totalSize);

			Vector3 localPosition = Vector3.zero;
			if (flavourTextHeight > 0f)
			{
				flavourTextContainer.transform.localPosition = localPosition;
				localPosition.y -= flavourTextHeight;
			}
			if (statInfoSectionHeight > 0f)
			{
				statDetailsContainer.transform.localPosition = localPosition;
				localPosition.y -= statInfoSectionHeight;
			}
			if (collectionInfoSectionHeight > 0f)
			{
				collectionInfoContainer.transform.localPosition = localPosition;
				localPosition.y -= collectionInfoSectionHeight;
			}
			if (starInfoHeight > 0)
			{
				starCountContainer.transform.localPosition = localPosition;
				localPosition.y -= starInfoHeight;
			}
			if (collectionInfoHeight > 0)
			{
				collectionContainer.transform.localPosition = localPosition;
				localPosition.y -= collectionInfoHeight;
			}
			
			infoButton.IsDisabled = false;
		}
		else
		{
			infoButton.IsDisabled = true;
		}
		m_isInfoExpanded = false;
		infoTransition.SnapHide();
		infoButtonDirectionSprite.spriteName = infoButtonExpandSpriteName;
		infoButton.soundType = ButtonSoundType.Normal;
	}

	/// <summary>
	/// Time is measured with realtimeSinceStartup, so state timing does not depend on
	/// Time.timeScale.
	/// </summary>
	private void UpdateState()
	{
		float stateElapsedTime = Time.realtimeSinceStartup - m_stateStartTime;

		switch (m_state)
		{
			case State.Closed:
				{
					// NOTE: We never leave this state.
					break;
				}
			case State.LoadingItem:
				{
					// Check all item bundles have loaded.
					if (stateElapsedTime > modelLoadTimeout || (stateElapsedTime > 0.25f && BundleManager.Instance.IsLoaded(m_currentItem.previewBundles)))
					{
						BundleManager.Instance.ForceLink(m_currentItem.previewBundles);
						
						// Show models.
						descriptionTransition.Show();

						Go.killAllTweensWithTarget(modelNode);
						Go.killAllTweensWithTarget(shadowSprite);
						Go.to(modelNode, modelShowDuration, new GoTweenConfig()
							.scale(Vector3.one)
							.localPosition(Vector3.zero)
							.setEaseType(GoEaseType.ExpoOut));
						Go.to(shadowSprite, modelHideDuration, new GoTweenConfig()
							.colorProp("color", shadowShowColour)
							.setEaseType(GoEaseType.ExpoOut));
						GUIUtils.Instantiate(modelShowEffect, modelEffectsWidget, true, true);
						m_modelRotationTarget = 0;

						if (AutoSelectMainButtonOnShowItem)
						{
							var button = GetActiveButton();
							if (button)
							{
								UICamera.selectedObject = button.gameObject;
							}
							else
							{
								// With no main button available, focus moves out to the left
								// instead of staying on a hidden control.
								NavigateLeft();
							}
							AutoSelectMainButtonOnShowItem = false;
						}

						SetState(State.ShowingItem);
					}
					break;
				}

			case State.ShowingItem:
				{
					if (stateElapsedTime >= modelShowDuration)
					{
						SetState(State.ItemVisible);

						// Picks up any item selected while the show tween was running.
						ProcessItemQueue();
					}
					break;
				}
			case State.ItemVisible:
				{
					// Update idle animations.
					if (!lockedObject.activeSelf && m_useIdleAnimations)
					{
						// Idle 4 plays once spin exceeds the threshold; otherwise a random idle
						// from 1 to 3.
						if (m_modelRotationCumulative > modelRotationCumulativeDizzyhreshold)
						{
							m_currentItemModelInstance.SetInteger("idle", 4);
						}
						else
						{
							m_currentItemModelInstance.SetInteger("idle", UnityEngine.Random.Range(1, 4));	// NOTE: Random.Range Max is exclusive.
						}
					}
					break;
				}
			case State.HidingItem:
				{
					if (stateElapsedTime >= modelHideDuration)
					{
						// The model is forced to zero scale in case the hide tween has not quite
						// ended before the model is destroyed.
						modelNode.localScale = Vector3.zero;
						UnloadCurrentItem();

						// After a challenge star purchase the pedestal goes to the rank screen and
						// stays in HidingItem; it does not return to ReadyToLoadItem.
						if (m_shouldShowRankUp)
						{
							GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_Rank>(), "shop", false);
						}
						else
						{
							SetState(State.ReadyToLoadItem);
							ProcessItemQueue();
						}
					}
					break;
				}
		}
	}

	/// <summary>
	/// While not dragging, speed decays toward zero and carries the target on, giving momentum. The
	/// displayed angle then eases toward the target with LerpAngle, so it wraps correctly past 360.
	/// </summary>
	private void UpdateModelRotation()
	{
		if(m_isDraggingModel == false)
		{
			// Slow down rotation speed.
			m_modelRotationSpeed = Mathf.Lerp(m_modelRotationSpeed, 0f, modelRotationSpeedFilter * Time.deltaTime);

			// Rotate to target rotation.
			m_modelRotationTarget += m_modelRotationSpeed * Time.deltaTime;
		}

		// Tally up how much the model has been spun recently.
		m_modelRotationCumulative += Mathf.Abs(m_modelRotationSpeed) * Time.deltaTime;
		// The spin tally loses modelRotationCumulativeDecay degrees per second and never drops
		// below zero. With decay 100, continuous spinning faster than 100°/s is needed to build
		// toward the 360 threshold.
		m_modelRotationCumulative = Mathf.Max(0f, m_modelRotationCumulative - modelRotationCumulativeDecay * Time.deltaTime);

		// Filter current rotation to move towards target rotation.
		m_modelRotation = Mathf.LerpAngle(m_modelRotation, m_modelRotationTarget, modelRotationFilter * Time.deltaTime);
		modelRotationNode.localRotation = Quaternion.AngleAxis(m_modelRotation, Vector3.up);
	}

	/// <summary>
	/// Places the name label and info button relative to the top of the printed description, and
	/// sizes the background to match.
	/// </summary>
	private void UpdateDescriptionAnchors()
	{
		Vector3 backgroundPosition = descriptionTransition.transform.InverseTransformPoint(descriptionLabel.transform.position);
		backgroundPosition.y += descriptionLabel.printedSize.y;
		descriptionBackground.height = (int)(backgroundPosition.y - descriptionBackground.transform.localPosition.y) + descriptionBackgroundTopPadding;

		Vector3 namePosition = backgroundPosition;
		namePosition.y += nameLabelDescriptionOffset;
		nameLabel.transform.localPosition = namePosition;

		Vector3 buttonPosition = backgroundPosition;
		buttonPosition.y += infoButtonLabelOffset;
		infoButton.transform.localPosition = buttonPosition;
	}
	#endregion

	#region Event Handlers
	/// <summary>
	/// Expanding raises the description by the info window height plus padding. Clicks outside
	/// ItemVisible are ignored and the button is deselected.
	/// </summary>
	private void OnInfoButtonClicked(GUIButton button)
	{
		if (m_state == State.ItemVisible)
		{
			if (m_isInfoExpanded)
			{
				Go.killAllTweensWithTarget(descriptionContainer);
				Go.to(descriptionContainer, infoContractDuration, new GoTweenConfig()
					.localPosition(new Vector3(0f, m_infoHiddenDescriptionOffset))
					.setEaseType(infoExpandContractEaseType));
				infoTransition.SnapHide();
				infoButtonDirectionSprite.spriteName = infoButtonExpandSpriteName;
				infoButton.soundType = ButtonSoundType.Normal;
				positiveStatObject.SetActive(m_currentItem.statLines.Length > 0);
				m_isInfoExpanded = false;
			}
			else
			{
				Go.killAllTweensWithTarget(descriptionContainer);
				Go.to(descriptionContainer, infoExpandDuration, new GoTweenConfig()
					.localPosition(new Vector3(0f, m_infoHiddenDescriptionOffset + infoWindow.height + infoWindowTopPadding))
					.setEaseType(infoExpandContractEaseType));
				infoTransition.Show();
				infoButtonDirectionSprite.spriteName = infoButtonCollapseSpriteName;
				infoButton.soundType = ButtonSoundType.Back;
				positiveStatObject.SetActive(false);
				m_isInfoExpanded = true;
			}
			if (UserInteracted != null)
				UserInteracted();
		}
		else
		{
			button.IsSelected = false;
		}
	}

	/// <summary>
	/// Checks run in order: prerequisite item, rank, then coins, each triggering its own prompt.
	/// Coins are only spent after all three pass.
	/// </summary>
	private void OnBuyClick(GUIButton button)
	{
		if (m_state != State.ItemVisible)
			return;

		// Neeeds an item.
		if (m_currentItem.requirements.item != null && !m_currentItem.requirements.item.Unlocked)
		{
			// Uses collections.Length without a null check, unlike SetupItemDetails.
			NeedItem(m_currentItem.requirements.item, (m_currentItem.collections.Length > 0) ? m_currentItem.collections[0] : null);
			return;
		}

		// Doesn't have enough rank.
		if (m_currentItem.requirements.rank > RankManager.Instance.CurrentRank)
		{
			NeedRank();
			return;
		}

		// Not enough coins.
		if (SaveGameManager.Coins < m_currentItem.CurrentCost)
		{
			NeedMoreCoins();
			return;
		}

		// Make sure info section is collapsed.
		if (infoButton.IsSelected)
		{
			infoButton.IsSelected = false;
			infoTransition.SetVisible(false, false);
		}

		// Deduct cost.
		Item item = m_currentItem;
		// Cost is deducted and saved before any animation, so an interrupted animation does not
		// undo the purchase.
		SaveGameManager.BuyItem(item.CurrentCost, item.name);
		SaveGameManager.Save();

		if (item is Item_Booster)
		{
			// Analytics
			AnalyticsManager.SendEvent("buy_booster", "item", item.name);
			
			// Update item display.
			SetupItemDetails();
			GUIUtils.Instantiate<FXEmissionController>(modelBoosterAddEffectsPrefab, modelEffectsWidget, true, true);
			m_currentItemModelInstance.SendVOEvent2D(VOEvent.Select, true);
			ItemPurchased(item);
			if (UserInteracted != null)
				UserInteracted();
		}
		else if (item is Item_ChallengeStar)
		{
			Challenge challenge = (item as Item_ChallengeStar).Challenge;
			challenge.Complete();

			// Analytics
			AnalyticsManager.SendEvent("buy_challenge_star", "item", item.name, "challenge", challenge.name);
			
			// Display star unlock screen.
			m_shouldShowRankUp = true;
			HideCurrentItem();
		}
		else
		{
			//Analytics
			AnalyticsManager.SendEvent("buy_item", "item", item.name);
			
			StartCoroutine(AnimateBuyItem(item));
		}
	}

	/// <summary>
	/// Buy sequence: coin rain, then ice shake with scaling and cutoff, then equip and refresh. It
	/// runs in BuyingItem, which blocks item changes and input.
	/// </summary>
	private IEnumerator AnimateBuyItem(Item item)
	{
		SetState(State.BuyingItem);

		SoundManager.Instance.StopMusic();
		m_audio.Stop();
		m_audio.clip = coinRainLoop.clip;
		m_audio.volume = 1f;
		m_audio.Play();

		// Coin rain.
		float coinCountRatio = buyCoinRainCountRange.GetNormalisedValue(item.CurrentCost);
		float coinRainDuration = buyCoinRainDurationRange.GetValue(coinCountRatio);
		GUIPiece_HubCoinCount coinCountPiece = GUIPiece.Get<GUIPiece_HubCoinCount>();
		coinCountPiece.RainCoins(item.CurrentCost, coinRainDuration);
		
		yield return new WaitForSeconds(coinCountPiece.coinRainTravelTime);

		// Shake the ice.
		iceCubeRenderer.material.SetFloat("_OverlayAlpha", 1f);
		
		float minScale = 1f;
		float maxScale = buyModelScaleIncreaseRange.GetValue(coinCountRatio);

		float shakeTimer = 0f;
        float iceHitSoundTimer = 0f;
		// Uses unscaled time so the shake runs even if the game is paused.
		while (shakeTimer < coinRainDuration)
		{
			float ratio = shakeTimer / coinRainDuration;

			modelNode.localEulerAngles = buyModelShakeRange.GetRandomValue();

			modelNode.localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, ratio);
			iceCubeRenderer.material.SetFloat("_OverlayCutoff", buyIceCubeCutoffRange.GetValue(ratio));

            if (iceHitSoundTimer <= 0f)
            {
                m_audio.PlayOneShot(iceHitSounds[UnityEngine.Random.Range(0, iceHitSounds.Length)].clip, iceHitSoundVolume.GetRandomValue());
                // Adds to the timer rather than setting it, so a long frame does not lose the next
                // hit's spacing.
                iceHitSoundTimer += iceHitSoundInterval.GetRandomValue();
            }

			yield return 0;
			shakeTimer += Time.unscaledDeltaTime;
            iceHitSoundTimer -= Time.unscaledDeltaTime;
		}

		modelNode.localEulerAngles = Vector3.zero;
		modelNode.localScale = Vector3.one;
		iceCubeRenderer.material.SetFloat("_OverlayAlpha", 0f);
		GUIUtils.Instantiate(buyEffect, modelEffectsWidget, true, true);

		// Release coins.
		m_audio.Stop();
		m_audio.PlayOneShot(coinRainCompleteSound.clip, 1f);

		// The previous equip is read before EquipItem changes it, so ItemEquipped can report both
		// items.
		Item lastEquippedItem = ItemManager.Instance.GetItemSet(item).EquippedItem;
		ItemSet itemSet = ItemManager.Instance.GetItemSet(item);
		if (itemSet.canEquipItems)
		{
			ItemManager.Instance.EquipItem(item);
			m_currentItemModelInstance.SendVOEvent2D(VOEvent.Select, true);
		}
		
		SetupItemDetails();
		ItemPurchased(item);
		if (itemSet.canEquipItems && ItemEquipped != null)
			ItemEquipped(item, lastEquippedItem);
		if (UserInteracted != null)
			UserInteracted();
		
		// Check if any items need to be equipped
		ItemManager.Instance.EquipDependentItems(item);

		SoundManager.Instance.PlayMusic(GUIScreen.Get<GUIScreen_HubShop>().music, false);
		// A queued selection is not processed here; it waits for the next state change that calls
		// ProcessItemQueue.
		SetState(State.ItemVisible);
	}

	private void OnBuyProductClick(GUIButton button)
	{
		if (m_state != State.ItemVisible)
			return;

		Item_Product product = m_currentItem as Item_Product;
		if (!product)
			return;

		Item_Collection collection = product as Item_Collection;
		if (collection)
		{
			int unlockedItemCount = collection.CountUnlockedItems();
			// A collection that is already fully owned cannot be bought again.
			if (unlockedItemCount >= collection.items.Length)
				return;

			// A partly owned collection asks for confirmation; OnCollectionBuyConfirmed continues
			// the purchase, and OnCollectionBuyCancelled returns to ItemVisible.
			if (unlockedItemCount > 0)
			{
				CollectionBuyRequiresConfirm(collection);
				return;
			}
		}

		// Stays in BuyingItem until the store reports success or failure.
		SetState(State.BuyingItem);
		StartedProductPurchase(product);
		StoreManager.Instance.PurchaseProduct(product);
	}

	private void OnPurchaseProductSucceeded(string productId, string transactionId)
	{
		// Check this item represents the product.
		Item_Product product = ItemManager.Instance.FindProduct(productId);
		if (!product)
			return;

		// Trigger any product-based completion.
		if (product is Item_Collection)
		{
			Item_Collection collection = product as Item_Collection;
			CollectionPurchased(collection);

			// Analytics

			foreach (var containedItem in collection.items)
			{
				AnalyticsManager.SendEvent("buy_item", "item", containedItem.name);
			}
			// The collection path returns without changing state; the CollectionPurchased handler
			// must restore the pedestal.
			return;
		}
		else
		{
			// We handle showing the coin increase for coin packs.
			if (product is Item_CoinPack)
			{
				GUIPiece.Get<GUIPiece_HubCoinCount>().ShowCoinIncrease((product as Item_CoinPack).CoinCount);
			}
		}
		SetupItemDetails();
		ItemPurchased(product);

		SetState(State.ItemVisible);
		ProcessItemQueue();
	}

	public void OnPurchaseProductFailed(string reason)
	{
		ItemPurchaseFailed(reason);
		SetState(State.ItemVisible);
		ProcessItemQueue();
	}

	public void OnCollectionBuyConfirmed()
	{
		Item_Product product = m_currentItem as Item_Product;
		if (!product)
			return;

		// The state is not set here, so it stays where the confirm prompt left it until the store
		// replies.
		StartedProductPurchase(product);
		StoreManager.Instance.PurchaseProduct(product);
	}

	public void OnCollectionBuyCancelled()
	{
		SetState(State.ItemVisible);
		ProcessItemQueue();
	}


	private void OnSelectClick(GUIButton button)
	{
		Item lastEquippedItem = ItemManager.Instance.GetItemSet(m_currentItem).EquippedItem;
		ItemManager.Instance.EquipItem(m_currentItem);
		m_currentItemModelInstance.SendVOEvent2D(VOEvent.Select, true);
		if (m_currentModelEffects)
		{
			m_currentModelEffects.DisableEmissionAndDespawn();
			m_currentModelEffects = null;
		}
		SetupItemDetails();
		if (ItemEquipped != null)
			ItemEquipped(m_currentItem, lastEquippedItem);
		if (UserInteracted != null)
			UserInteracted();
	}

	private void OnCollectionClick(GUIButton button)
	{
		GUIScreen_HubShop shop = GUIScreen.Get<GUIScreen_HubShop>();
		shop.SelectItem(m_currentItem.collections[0]);
	}

	private void OnLockedClicked(GUIButton button)
	{
		if (lockedRankContainer.activeSelf)
		{
		}
		else if (lockedItemContainer.activeSelf)
		{
			if (m_currentItem.requirements.item is Mission)
			{
				GUIScreen_HubMainMissions mapScreen = GUIScreen.Get<GUIScreen_HubMainMissions>();
				GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(mapScreen, "map", false);
				mapScreen.SelectMission(m_currentItem.requirements.item as Mission);
			}
			else
			{
				GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
				shopScreen.SelectItem(m_currentItem.requirements.item);
			}
		}
	}

	private void OnModelDragged(Vector2 delta)
	{
		// Dragging across the full screen width turns the model by modelDragSensitivity degrees.
		// Speed is derived per frame for momentum, and a zero deltaTime is guarded against to
		// avoid division by zero.
		float normalisedDelta = delta.x / Screen.width;
		float angleDelta = -normalisedDelta * modelDragSensitivity;
		m_modelRotationTarget += angleDelta;
		
		if (Time.deltaTime > float.Epsilon)
			m_modelRotationSpeed = angleDelta / Time.deltaTime;
		else
			m_modelRotationSpeed = 0f;
	}

	private void OnModelPressed(bool pressed)
	{
		m_isDraggingModel = pressed;
	}

	/// <summary>
	/// Returning true consumes the navigation. Down is blocked only from the collection button;
	/// other Left and Right repeats fall through to default navigation.
	/// </summary>
	private bool OnMainButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		// Ignore input when locked.
		if (LockUserInput)
			return true;

		if (navigationDir == GUINavigationDir.Left)
		{
			if (isRepeat == false)
			{
				NavigateLeft();
				return true;
			}
		}
		else if (navigationDir == GUINavigationDir.Up)
		{
			// Second select the collection.
			if (UICamera.selectedObject != collectionButton.gameObject && collectionButton.gameObject.activeInHierarchy)
				UICamera.selectedObject = collectionButton.gameObject;
			else
				UICamera.selectedObject = infoButton.gameObject;
			return true;
		}
		else if (navigationDir == GUINavigationDir.Right)
		{
			if (isRepeat == false)
			{
				UICamera.selectedObject = infoButton.gameObject;
				return true;
			}
		}
		else if (navigationDir == GUINavigationDir.Down)
		{
			// Don't allow escape if the collection button is selected.
			return (UICamera.selectedObject != collectionButton.gameObject);
		}
		return false;
	}

	private bool OnInfoButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		// Ignore input when locked.
		if (LockUserInput)
			return true;

		if (navigationDir == GUINavigationDir.Left)
		{
			if (isRepeat == false)
			{
				NavigateLeft();
				return true;
			}
		}
		else if (navigationDir == GUINavigationDir.Down)
		{
			var activeButton = GetActiveButton();
			if (activeButton)
			{
				UICamera.selectedObject = activeButton;
			}
			else
			{
				NavigateLeft();
			}
		}
		// Every direction is consumed, so focus only leaves the info button via Left or Down.
		return true;
	}

	private void SetState(State state)
	{
		m_state = state;
		// The start time resets on every change; the timeouts in UpdateState are measured from it.
		m_stateStartTime = Time.realtimeSinceStartup;
	}
	#endregion

	#region Unity Functions
	// Awake
	void Awake()
	{
		// Init UI elements.
		infoButton.Clicked += OnInfoButtonClicked;
		buyButton.Clicked += OnBuyClick;
		buyDiscountedButton.Clicked += OnBuyClick;
		buyProductButton.Clicked += OnBuyProductClick;
		buyDiscountedProductButton.Clicked += OnBuyProductClick;
		selectButton.Clicked += OnSelectClick;
		collectionButton.Clicked += OnCollectionClick;
		lockedButton.Clicked += OnLockedClicked;
		modelDragProxy.Dragged += OnModelDragged;
		modelDragProxy.Pressed += OnModelPressed;

		// Navigation
		infoButton.CustomNavigate += OnInfoButtonNavigate;
		buyButton.CustomNavigate += OnMainButtonNavigate;
		buyDiscountedButton.CustomNavigate += OnMainButtonNavigate;
		buyProductButton.CustomNavigate += OnMainButtonNavigate;
		buyDiscountedProductButton.CustomNavigate += OnMainButtonNavigate;
		selectButton.CustomNavigate += OnMainButtonNavigate;
		collectionButton.CustomNavigate += OnMainButtonNavigate;
		lockedButton.CustomNavigate += OnMainButtonNavigate;

		// Setup audio.
		m_audio = audioSourceSettings.CreateSource(gameObject);

		// Ensure 3D object renders on top of UI elements in its container.
		iceCubeRenderer.material.renderQueue++;
	}

	// OnEnable
	void OnEnable()
	{
		modelNode.localScale = Vector3.zero;
		modelNode.localPosition = modelEnterPosition;
		shadowSprite.color = shadowHideColour;

		m_modelRotationTarget = 0f;
		m_modelRotation = 0f;
		m_isDraggingModel = false;
	}
	
	// OnDisable
	void OnDisable()
	{
		// Disabling releases the model and bundles right away and resets to Closed, skipping the
		// hide animation.
		UnloadCurrentItem();
		m_state = State.Closed;
		m_currentItem = null;
		m_queuedItem = null;

		m_audio.Stop();
	}
	
	// Update
	void Update()
	{
		UpdateState();
		UpdateModelRotation();
	}
	#endregion
}
