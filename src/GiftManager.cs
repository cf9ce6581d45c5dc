using UnityEngine;
using System.Collections;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Gift manager. Handles showing of rewarded ads and their coresponding rewards.
/// </summary>
public class GiftManager : Singleton<GiftManager>
{
	private const string LastGiftTimeKey = "lgt";
	private const string LastItemGiftTimeKey = "ligt";
	
	[Serializable]
	public class ScheduledFreeGiftConfig
	{
		public string name;
		public int days;
	}
	
	[Serializable]
	public class FreeGiftNotificationConfig
	{
		public string title;
		public string subtitle;
	}
	
	public List<Reward_Coins> coinRewards;
	public List<Reward_Booster> boosterRewards;
	public ScheduledFreeGiftConfig[] scheduledFreeGifts;
	public FreeGiftNotificationConfig[] freeGiftNotificationConfig;
	public int minRank = 2;
	public int minutesBetweenGifts = 8;
	public int hoursBetweenItemGifts = 4;
	public IntRange itemCountRange = new IntRange(0, 20);
	public GoEaseType itemChanceEaseType = GoEaseType.ExpoOut;
	public FloatRange itemChanceRange = new FloatRange(1f, 0.05f);
	public float coinPackBoosterRatio = .6f;
	public string freeGiftNotificationIcon = "notification_icon_default";
	public string watchVideoThanksString = "AD_THANKS_FOR_WATCHING";
	public string playGameThanksString = "AD_THANKS_FOR_PLAYING";
	
	private List<Reward> m_dynamicRewards = new List<Reward>();
	private DateTime m_lastGiftTime;
	private DateTime m_lastItemGiftTime;

	private Action<bool> m_giftCallback;
	
	public void CacheGiftAd(string zoneId)
	{
		if (CanShowGiftAds())
		{
			AdManager.CacheAd(zoneId, AdType.Video);
			AdManager.CacheAd(zoneId, AdType.Playable);
		}
	}
	
	public bool IsGiftAdAvailable(string zoneId)
	{
		return CanShowGiftAds() && (AdManager.CanShowAd(zoneId, AdType.Video) || AdManager.CanShowAd(zoneId, AdType.Playable));
	}
	
	public void ShowAdForGift(string zoneId, AdType adType, Action<bool> callback)
	{
		if (!IsGiftAdAvailable(zoneId))
		{
			callback(false);
			return;
		}
		
		AdManager.ShowAd(zoneId, adType, (result) =>
		{
			if (result)
			{
				// Calling GetRandomReward records the gift time, so the cooldown starts only after
				// a completed ad.
				Reward gift = GetRandomReward();
				
				AnalyticsManager.SendEvent("ad_gift", "zone", zoneId, "ad_type", adType, "reward", gift.AnalyticsDescription);

				string transactionId = SaveGameManager.GenerateUniqueTransactionId("ad-");
				string reason = GUIUtils.GetTermTranslation(adType == AdType.Video ? watchVideoThanksString : playGameThanksString);
				
				ClaimReward(gift, transactionId, reason, callback);
			}
			else
				callback(false);
		});
	}

	bool CanShowGiftAds()
	{
		if (Singleton<RankManager>.Instance.CurrentRank < minRank)
			return false;
		
		// Also blocks gifts until minutesBetweenGifts has passed since the last one; MinValue for
		// a missing key lets the first gift through.
		if ((DateTime.Now - m_lastGiftTime).TotalMinutes <= minutesBetweenGifts)
			return false;
			
		if (AdManager.IsShowingAd)
			return false;
		
		return true;
	}
	
	public void ClaimReward(Reward reward, string transactionId, string reason, Action<bool> callback)
	{
		// Only one callback is held; a second claim before the gift screen finishes replaces the
		// first.
		m_giftCallback = callback;
		
		// Subscribed per claim and removed in OnFinishedShowingGifts, so each claim gets one
		// finish call.
		GUIPiece.Get<GUIPiece_Gift>().FinishedShowingGifts += OnFinishedShowingGifts;
		GUIPiece.Get<GUIPiece_Gift>().ShowGift(reward, transactionId, reason);
	}
	
	public void ClaimPendingRewards(List<PendingReward> rewards, Action<bool> callback)
	{
		m_giftCallback = callback;
		
		GUIPiece.Get<GUIPiece_Gift>().FinishedShowingGifts += OnFinishedShowingGifts;
		GUIPiece.Get<GUIPiece_Gift>().ShowGiftsForPendingRewards(rewards);
	}

	public void ShowCollection(Item_Collection collection, Action<bool> callback)
	{
		m_giftCallback = callback;
		
		GUIPiece.Get<GUIPiece_Gift>().FinishedShowingGifts += OnFinishedShowingGifts;
		GUIPiece.Get<GUIPiece_Gift>().ShowCollection(collection);
	}

	public Reward FindReward(string itemName, int itemCount)
	{
		if (itemName == "random")
			return GetRandomReward();
		
		// Find coins
		if (itemName == "coins")
		{
			// see if we have a pre-existing coin reward
			Reward_Coins matchingCoinsReward = coinRewards.Find((r) => r.coins == itemCount);
			if (matchingCoinsReward != null)
				return matchingCoinsReward;
			
			// find smallest coin reward
			Reward_Coins baseCoinsReward = coinRewards[0];
			// Scans from the end for the first pack smaller than itemCount, so coinRewards must be
			// sorted by ascending coins; if none is smaller, the first pack is used.
			for (int i = coinRewards.Count - 1; i >= 0; --i)
			{
				if (itemCount > coinRewards[i].coins)
				{
					baseCoinsReward = coinRewards[i];
					break;
				}
			}

			// create runtime coin gift reward, called a Freebie
			Reward_Coins reward = gameObject.AddComponent<Reward_Coins>();
			reward.model = baseCoinsReward.model;
			reward.bundles = baseCoinsReward.bundles;
			reward.coins = itemCount;
			
			m_dynamicRewards.Add(reward);
			
			return reward;
		}
		
		// Find item
		Item item = ItemManager.Instance.GetItem(itemName);
		if (item)
		{
			// Find booster
			if (item is Item_Booster)
			{
				// see if we have a pre-existing booster reward of this item
				Reward_Booster matchingBoosterReward = boosterRewards.Find((r) => r.boosterItem == item);
				// A booster with no configured reward falls through and returns null.
				if (matchingBoosterReward != null)
				{
					// check for coresponding count match
					if (matchingBoosterReward.boosterCount == itemCount)
						return matchingBoosterReward;
						
					// create runtime booster gift reward, called a Freebie
					Reward_Booster boosterReward = gameObject.AddComponent<Reward_Booster>();
					boosterReward.boosterItem = matchingBoosterReward.boosterItem;
					boosterReward.boosterCount = itemCount;
					boosterReward.model = matchingBoosterReward.model;
					boosterReward.bundles = matchingBoosterReward.bundles;
					
					m_dynamicRewards.Add(boosterReward);
					
					return boosterReward;
				}
			}
			else
			{
				// create runtime item gift reward, called a Freebie
				Reward_Item itemReward = gameObject.AddComponent<Reward_Item>();
				itemReward.Item = item;
				
				m_dynamicRewards.Add(itemReward);
				
				return itemReward;
			}
		}
		
		return null;		
	}
	
	public void DebugResetLastGiftTime()
	{
		m_lastGiftTime = DateTime.MinValue;
		PlayerPrefs.DeleteKey(LastGiftTimeKey);
	}
	
	public void DebugResetLastItemGiftTime()
	{
		m_lastItemGiftTime = DateTime.MinValue;
		PlayerPrefs.DeleteKey(LastItemGiftTimeKey);
	}

	private Reward GetRandomReward()
	{
		// save time that gift was returned
		m_lastGiftTime = DateTime.Now;
		// The "s" sortable format is what Awake parses back with TryParse.
		PlayerPrefs.SetString(LastGiftTimeKey, m_lastGiftTime.ToString("s"));
		
		// With no item gift saved, the item time is MinValue, so the first gift is always eligible
		// for an item.
		int hoursSinceLastItem = Mathf.FloorToInt((float)(m_lastGiftTime - m_lastItemGiftTime).TotalHours);
		bool timeForItem = hoursSinceLastItem >= hoursBetweenItemGifts;
		
		// item gifts can be returned?
		if (timeForItem)
		{
			// find locked giftable items
			List<Item> lockedItems = new List<Item>();
			int unlockedItemsCount = 0;
			float totalLockedItemGiftChance = 0;
			foreach (ItemSet set in ItemManager.Instance.itemSets)
			{		
				foreach (Item item in set.items)
				{
					if (item.IsGiftable)
					{
						if (item.Unlocked)
							unlockedItemsCount++;
						else {
							lockedItems.Add(item);
							totalLockedItemGiftChance += item.giftChance;
						}
					}
				}
			}

			// calculate chance of giving player a locked item based on the amount of locked items remaining
			// as a ratio to the number of items they own
			float t = MathUtils.Ease(0, 1, itemChanceEaseType, itemCountRange.GetNormalisedValue(unlockedItemsCount));
			float itemChance = itemChanceRange.GetValue(t);
			
			float randomValue = UnityEngine.Random.value;
			
			// does lottery decide to give player a locked item?
			if (randomValue < itemChance && lockedItems.Count > 0)
			{
				// Weighted pick: subtract each weight until the roll is used up; the Epsilon test
				// and the lockedItems[0] default cover float rounding at the end.
				float chance = UnityEngine.Random.Range(0, totalLockedItemGiftChance);
				
				Item lockedItemToGift = lockedItems[0];
				foreach(Item item in lockedItems)
				{
					chance -= item.giftChance;
					if (chance <= float.Epsilon)
					{
						// found our gift!
						lockedItemToGift = item;
						break;
					}
				}
				
				// save item gift time
				m_lastItemGiftTime = m_lastGiftTime;
				PlayerPrefs.SetString(LastItemGiftTimeKey, m_lastItemGiftTime.ToString("s"));
				
				// create runtime locked item gift reward, called a Freebie
				Reward_Item reward = gameObject.AddComponent<Reward_Item>();
				reward.Item = lockedItemToGift;
				
				m_dynamicRewards.Add(reward);
				
				return reward;
			}
		}
		
		// return coin booster gift!
		return GetRandomCoinPackOrBoosterReward();
	}
	
	private Reward GetRandomCoinPackOrBoosterReward()
	{
		float randomValue = UnityEngine.Random.value;
		// A roll at or below coinPackBoosterRatio always gives coins, so boosters come with chance
		// 1 - ratio, e.g. 0.4.
		if (randomValue > coinPackBoosterRatio)
		{
			// find total booster chance
			float totalBoosterGiftChance = 0;
			boosterRewards.ForEach(b=>totalBoosterGiftChance += b.boosterItem.giftChance);
			
			// find random chance value within total booster chances
			float chance = UnityEngine.Random.Range(0, totalBoosterGiftChance);
			
			// cycle booster chances, minusing each booster's chance to see which is the next random booster pack to give
			foreach (Reward_Booster reward in boosterRewards)
			{
				chance -= reward.boosterItem.giftChance;
				// is random booster within limits?
				if (chance <= float.Epsilon && reward.boosterCount < reward.boosterItem.maxCount)
					return reward;
			}
		}
		
		// return random coin pack
		return coinRewards[UnityEngine.Random.Range(0, coinRewards.Count)];
	}
	
	void OnFinishedShowingGifts()
	{
		GUIPiece.Get<GUIPiece_Gift>().FinishedShowingGifts -= OnFinishedShowingGifts;
		
		// clear dynamic runtime gifts
		for (int i = 0; i < m_dynamicRewards.Count; ++i)
			Destroy(m_dynamicRewards[i]);
		m_dynamicRewards.Clear();
		
		m_giftCallback(true);
	}
	
	void ScheduleFreeGift(string scheduleName, int daysFromNow)
	{
		// Clearing by name first keeps one pending notification per schedule.
		NotificationManager.ClearLocalNotification(scheduleName);
		string transactionId = SaveGameManager.GenerateUniqueTransactionId(scheduleName + "-");
		Hashtable extraData = DeepLink.GenerateData(DeepLink_Gift.GenerateURL("random", 1, transactionId), false);
		// e.g. 3 days gives 259200 seconds.
		long seconds = (long)TimeSpan.FromDays(daysFromNow).TotalSeconds;
		FreeGiftNotificationConfig config = freeGiftNotificationConfig[UnityEngine.Random.Range(0, freeGiftNotificationConfig.Length)];
		NotificationManager.ScheduleLocalNotification(scheduleName, seconds, 
					GUIUtils.GetTermTranslation(config.title),
					GUIUtils.GetTermTranslation(config.subtitle),
					freeGiftNotificationIcon,
					extraData);
	}
	
	void ScheduleFreeGifts()
	{
	}
	
	void OnLocationLoaded()
	{
		ScheduleFreeGifts();
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		m_lastGiftTime = DateTime.MinValue;
		m_lastItemGiftTime = DateTime.MinValue;
		
		// TryParse sets the field to MinValue when the key is missing or unreadable, the same as
		// the defaults above.
		DateTime.TryParse(PlayerPrefs.GetString(LastGiftTimeKey), out m_lastGiftTime);
		DateTime.TryParse(PlayerPrefs.GetString(LastItemGiftTimeKey), out m_lastItemGiftTime);
		Location.Loaded += OnLocationLoaded;
	}
	
    void OnApplicationPause(bool paused)
    {
		// Reschedules when the app resumes, as well as when a location loads.
		if (!paused)
		{
        	ScheduleFreeGifts();
		}
    }

}
