using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Opens rewards one at a time: each waits for a tap to open the box (unless already unlocked),
/// grants the reward, then waits for Continue before the next queued gift starts.
/// </summary>
public class GUIPiece_Gift : GUIPiece
{
	/// <summary>
	/// One reward waiting its turn while another gift is on screen.
	/// </summary>
	class QueuedGift : PendingReward {
		/// <summary>
		/// Set for collection previews: the box opening is skipped and nothing is granted.
		/// </summary>
		public bool isAlreadyUnlocked;
	}
	
	[Header("Common")]
	public GUITransition rootTransition;

	[Header("Gift box")]
	public GUITransition rewardGiftTransition;
	public GameObject giftOpenEffect;
	public UIWidget giftEffectWidget;
	public GUIButton giftButton;
	public GUITransition reasonTransition;
	public UILabel reasonLabel;
	public Sound[] giftShowSounds;

	[Header("Reward model")]
	public GUITransition rewardModelTransition;
	public Transform rewardShowNode;
	public Transform rewardHideNode;
	public Transform rewardModelNode;
	public Transform rewardShadowScaleNode;
	public GUITransition continueButtonTransition;
	public GUIButton continueButton;
	public ModelMesh.ModelEvent rewardModelUnlockedEvent;

	[Header("Reward details")]
	public GUITransition rewardDetailsTransition;
	public GameObject rewardCoinsObject;
	public UILabel rewardCoinCountLabel;
	public GameObject rewardTokensObject;
	public UILabel rewardTokenCountLabel;
	public GameObject rewardBoosterObject;
	public UILabel rewardBoosterNameLabel;
	public UISprite rewardBoosterSprite;
	public UILabel rewardBoosterCountLabel;
	public GameObject rewardMountObject;
	public UILabel rewardMountTitleLabel;
	public GameObject rewardMaxComboObject;
	public UILabel rewardMaxComboLabel;
	public GameObject rewardKeyObject;
	public UILabel rewardKeyTitleLabel;
	public GameObject rewardItemObject;
	public UILabel rewardItemNameLabel;
	public GameObject rewardItemSelectObject;
	public GUIButton rewardItemSelectButton;
	public GameObject rewardItemSelectedObject;

	public Action FinishedShowingGifts;

	List<QueuedGift> m_queuedGifts = new List<QueuedGift>();
	List<GameObject> m_activeEffects = new List<GameObject>();
	/// <summary>
	/// These components are added to this GameObject, so they are destroyed once the queue runs
	/// dry.
	/// </summary>
	List<Reward> m_collectionRewards = new List<Reward>(); // Reward_Item created for a Item_Collection - must be cleaned up
	bool m_isShowingGift;
	Reward m_reward;
	GUIModel m_rewardModel;
	bool m_giftButtonClicked;
	bool m_continueButtonClicked;

	/// <summary>
	/// If a gift is already animating this one is queued; otherwise it starts at once.
	/// </summary>
	public void ShowGift(Reward reward, string rewardTransactionId, string reason)
	{
		Show();

		if (m_isShowingGift) {
			m_queuedGifts.Add(new QueuedGift { reward = reward, transactionId = rewardTransactionId, reason = reason });
		} else {
			StartCoroutine(AnimateReward(reward, rewardTransactionId, reason));
		}
	}

	/// <summary>
	/// Rewards are appended behind anything already queued; with an empty list and nothing showing,
	/// ShowQueuedGift would index an empty queue.
	/// </summary>
	public void ShowGiftsForPendingRewards(List<PendingReward> pendingRewards)
	{
		Show();

		foreach (PendingReward pendingReward in pendingRewards) {
			m_queuedGifts.Add(new QueuedGift { reward = pendingReward.reward, transactionId = pendingReward.transactionId, reason = pendingReward.reason });
		}

		if (!m_isShowingGift) {
			ShowQueuedGift();
		}
	}

	/// <summary>
	/// Ignored while a gift is showing. Missions are skipped; every other item becomes a temporary
	/// Reward_Item shown as already unlocked. A collection with no non-mission items starts no
	/// gift and reports FinishedShowingGifts at once.
	/// </summary>
	public void ShowCollection(Item_Collection collection)
	{
		if (m_isShowingGift) {
			return;
		}

		Show();

		// Create partial Rewards for all items
		foreach (Item item in collection.items) {
			if (item is Mission)
				continue;

			var reward = gameObject.AddComponent<Reward_Item>();
			reward.Item = item;
			m_collectionRewards.Add(reward);
			m_queuedGifts.Add(new QueuedGift { reward = reward, isAlreadyUnlocked = true });
		}

		if (m_queuedGifts.Count > 0) {
			ShowQueuedGift();
		}
		else if (FinishedShowingGifts != null) {
			FinishedShowingGifts();
		}
	}

	/// <summary>
	/// Callers must ensure the queue is not empty; the head is removed before its coroutine starts.
	/// </summary>
	void ShowQueuedGift()
	{
		var queuedGift = m_queuedGifts[0];
		m_queuedGifts.RemoveAt(0);

		StartCoroutine(AnimateReward(queuedGift.reward, queuedGift.transactionId, queuedGift.reason, queuedGift.isAlreadyUnlocked));
	}
	
	/// <summary>
	/// The m_isShowingGift flag stays true across chained gifts and is cleared only after the last
	/// one.
	/// </summary>
	IEnumerator AnimateReward(Reward reward, string transactionId, string reason, bool isAlreadyUnlocked = false)
	{
		m_isShowingGift = true;
		m_reward = reward;

		// Show the root (background)
		rootTransition.SnapShow();

		// Setup reason
		if (!String.IsNullOrEmpty(reason)) {
			reasonLabel.text = reason;
			reasonTransition.Show();
		}
		else {
			reasonTransition.Hide();
		}

		// Create the model
		m_rewardModel = TransformUtils.Instantiate<GUIModel>(reward.Model, rewardModelNode, true, false);
		TransformUtils.SetLayerRecursively(m_rewardModel.transform, gameObject.layer);
		m_rewardModel.transform.localScale = Vector3.one;
		m_rewardModel.SetEffectsEnabled(false);
		m_rewardModel.SetLookAtEnabled(false);
		// Sent before waiting on bundles so the model's starting state is set while they load.
		m_rewardModel.SendEvents(new ModelMesh.ModelEvent[] { rewardModelUnlockedEvent }); // Set the initial state, which might require waiting for Bundles to load

		// Shadow scale follows the model's bounds extents, so a model half a unit wide casts a
		// shadow scaled 0.5 on that axis.
		Vector3 scale = m_rewardModel.localBounds.extents;
		rewardShadowScaleNode.transform.localScale = scale;

		// Load Bundles if any
		if (reward.Bundles != null) {
			BundleManager.Instance.AddReference(reward.Bundles, this);
			
			while (!BundleManager.Instance.IsLoaded(reward.Bundles)) {
				yield return null;
			}
		}
		// Called even when Bundles is null.
		BundleManager.Instance.ForceLink(reward.Bundles);

		// Animate the gift box opening transition
		float showTransitionDuration = rootTransition.Show();
		// Only new rewards show the closed box and block on a tap; unlocked previews just wait out
		// the show transition.
		if (!isAlreadyUnlocked) {
			showTransitionDuration = Mathf.Max(showTransitionDuration, rewardGiftTransition.Show());
			SoundManager.Instance.PlayRandomSound(giftShowSounds, SoundGroup.UI);
			
			// Wait for the user to open the gift!
			m_giftButtonClicked = false;
			while (!m_giftButtonClicked) {
				yield return null;
			}
		}

		// Even if it's already unlocked, we still wait until the gift is hidden to show it
		else {
			yield return new WaitForSeconds(showTransitionDuration);
		}

		GUIPiece.Get<GUIPiece_GameCoinCount>().Show();
		MainCamera.Instance.EnableModelLookAt = true;

		// Mark the Reward as given (if it has a TransactionId)
		// This will allow us to later filter out any rewards that need to be handed-out, but haven't been
		if (!String.IsNullOrEmpty(transactionId)) {
			SaveGameManager.RemovePendingReward(transactionId);
		}
		
		// Actually reward the player!
		if (!isAlreadyUnlocked) {
			reward.GiveToPlayer(transactionId);
		}
		SaveGameManager.Save();

		rewardGiftTransition.SnapHide();
		var effect = GUIUtils.Instantiate(giftOpenEffect, giftEffectWidget, true, false);
		m_activeEffects.Add(effect);

		// Animate the model appearing
		reasonTransition.Hide();
		rewardModelTransition.Show();
		rewardDetailsTransition.Show();

		// Every detail panel is reset because the same widgets are reused for each queued gift.
		rewardCoinsObject.SetActive(false);
		rewardTokensObject.SetActive(false);
		rewardBoosterObject.SetActive(false);
		rewardMountObject.SetActive(false);
		rewardMaxComboObject.SetActive(false);
		rewardKeyObject.SetActive(false);
		rewardItemObject.SetActive(false);

		// Reward model parts that are applicable
		m_rewardModel.SetEffectsEnabled(true);
		m_rewardModel.SetLookAtEnabled(true);
		m_rewardModel.SetInteger("idle", 2);

		if (reward is Reward_Coins) {
			var coinReward = (Reward_Coins)reward;
			rewardCoinsObject.SetActive(true);
			rewardCoinCountLabel.text = coinReward.coins.ToString("N0");

			// The counter is set to the saved total after granting, so it already includes this
			// reward.
			GUIPiece.Get<GUIPiece_GameCoinCount>().SetCoinCount(SaveGameManager.Coins);
		}
		else if (reward is Reward_Tokens) {
			var tokenReward = (Reward_Tokens)reward;
			rewardTokensObject.SetActive(true);
			rewardTokenCountLabel.text = tokenReward.tokens.ToString("N0");
			
			GUIPiece.Get<GUIPiece_GameCoinCount>().SetTokenCount(SaveGameManager.Tokens);
		}
		else if (reward is Reward_Booster) {
			var booster = reward as Reward_Booster;
			rewardBoosterObject.SetActive(true);
			GUIUtils.SetTerm(rewardBoosterNameLabel, booster.boosterItem.displayName);
			rewardBoosterSprite.spriteName = booster.boosterItem.iconName;
			rewardBoosterCountLabel.text = String.Format("+{0}", booster.boosterCount);
		}
		else if (reward is MissionStartingMount) {
			var startingMount = (MissionStartingMount)reward;
			rewardMountObject.SetActive(true);
			GUIUtils.SetTerm(rewardMountTitleLabel, startingMount.selectTitle);
		}
		else if (reward is Reward_MaxCombo) {
			rewardMaxComboObject.SetActive(true);
		}
		else if (reward is Reward_Key) {
			Reward_Key rewardKey = reward as Reward_Key;
			rewardKeyObject.SetActive(true);
			rewardKeyTitleLabel.text = rewardKey.title;
		}
		else if (reward is Reward_Item) {
			Reward_Item rewardItem = reward as Reward_Item;
			rewardItemObject.SetActive(true);
			GUIUtils.SetTerm(rewardItemNameLabel, rewardItem.Item.displayName);
			rewardItemSelectObject.SetActive(true);
			rewardItemSelectedObject.SetActive(false);
		}

		// Short delay so the voice line plays after the model appears.
		yield return new WaitForSeconds(0.5f);
		m_rewardModel.SendVOEvent2D(VOEvent.Select);
		
		continueButtonTransition.Show();

		// Wait for the user to continue!
		m_continueButtonClicked = false;
		while (!m_continueButtonClicked) {
			yield return null;
		}

		GUIPiece.Get<GUIPiece_GameCoinCount>().Hide();
		continueButtonTransition.Hide();
		rewardDetailsTransition.SnapHide();
		float hideTransitionDuration = rootTransition.Hide();
		yield return new WaitForSeconds(hideTransitionDuration);
		rewardModelTransition.SnapHide();
		
		// The bundle reference is released only after the model using it is destroyed.
		Destroy(m_rewardModel.gameObject);
		if (reward.Bundles != null) {
			BundleManager.Instance.RemoveReference(reward.Bundles, this);
		}
		MainCamera.Instance.EnableModelLookAt = false;
		
		// Are there any gifts left to show?
		if (m_queuedGifts.Count > 0) {
			ShowQueuedGift();
		}
		else {
			m_isShowingGift = false;

			for (int i = 0; i < m_collectionRewards.Count; i++) {
				Destroy(m_collectionRewards[i]);
			}
			m_collectionRewards.Clear();

			Hide();
			
			if (FinishedShowingGifts != null) {
				FinishedShowingGifts();
			}
		}
	}
	
	void OnButtonClick(GUIButton button)
	{
		if (button == continueButton) {
			m_continueButtonClicked = true;
		}
		else if (button == giftButton) {
			m_giftButtonClicked = true;
		}
		else if (button == rewardItemSelectButton) {
			// Only reachable while an item reward is shown, since the select button is only
			// activated for Reward_Item.
			ItemManager.Instance.EquipItem(((Reward_Item)m_reward).Item);
			rewardItemSelectObject.SetActive(false);
			rewardItemSelectedObject.SetActive(true);
		}
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		// Dropping the list forgets effects still playing; OnUpdate then sees them all as gone.
		m_activeEffects.Clear();
	}

	/// <summary>
	/// Once no gift is showing, the piece hides as soon as every spawned open effect has destroyed
	/// itself.
	/// </summary>
	protected override void OnUpdate()
	{
		if (!m_isShowingGift) {
			if (m_activeEffects.TrueForAll(e => e == null)) {
				Hide();
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		giftButton.Clicked += OnButtonClick;
		continueButton.Clicked += OnButtonClick;
		rewardItemSelectButton.Clicked += OnButtonClick;
	}
}
