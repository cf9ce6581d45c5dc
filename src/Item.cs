using UnityEngine;
using System.Collections.Generic;

public class Item : MonoBehaviour
{
	/******** Static ********/
	
	/// <summary>
	/// Gets the notification key that corresponds with an Item instance.
	/// </summary>
	public string NotificationKey
	{
		// Derived from the object's name, so an item named "Hat" uses "Hat_notification". Renaming
		// the object changes the key.
		get { return name + "_notification"; }
	}
	
	/******** Exposed ********/
	
	[HeaderAttribute("Shop Info")]
	/// <summary>
	/// The cost of the product in ingame coins.
	/// </summary>
	public int cost;
	
	public Item_Collection[] collections;

    public bool hidden;
	
	public string categoryDisplayName;
	public string subcategoryDisplayName;
	public string displayName;
	public string iconName;
	public GUIModel model;
	public string description;
	public string flavourText;
	public string unlockText;
	public string[] statLines;
	public string[] negativeStatLines;

	public Discount discount;
	public Requirements requirements;

	[Space(10f)]
	public float giftChance = 1f;

	public List<Challenge> challenges;
	
	/// <summary>
	/// The list of comments to be rotated through in the main menu when this item is being displayed.
	/// </summary>
	public List<Comment> comments;

	public List<string> challengeFlags;

	[HeaderAttribute("Resources")]
	/// <summary>
	/// The bundles to be preloaded just before playing.
	/// When preloaded, the bundle's scene is loaded and every object hidden and inactive or deactivated.
	/// </summary>
	public List<Bundle> previewBundles;

	/// <summary>
	/// The bundles containing the assets required for the item.
	/// </summary>
	public List<Bundle> bundles;
	
	/// <summary>
	/// Structure for discount settings
	/// </summary>
	[System.Serializable]
	public class Discount
	{
		public int cost;
		public string onlineFlag;
	}

	public enum TargetBuild
	{
		Any,
		Paid,
		Free
	}
	[System.Serializable]
	/// <summary>
	/// Structure for item requirement settings
	/// </summary>
	public class Requirements
	{
		public int rank;
		public Item item;
		public TargetBuild targetBuild;
	}

	/******** Properties ********/
	
	/// <summary>
	/// The config received from the server (if any).
	/// </summary>
	public OnlineItemConfig Config{ get; private set; }


	
	/******** State ********/
	
	/// <summary>
	/// The item's reward cost, potentially modified by any active modifiers. Updated every frame that the item is displayed in the Shop.
	/// </summary>
	private int m_currentCost;
	
	/// <summary>
	/// Whether the item is currently discounted. Updated every frame that the item is displayed in the Shop
	/// </summary>
	private bool m_isDiscounted;
	
	/// <summary>
	/// The list of instantiated modifiers
	/// </summary>
	private List<Modifier> m_modifierInstances;
	
	
	/******** Abstract Properties ********/

	/// <summary>
	/// The description of the item.
	/// </summary>
	public virtual string Description
	{
		get
		{
			return GUIUtils.GetTermTranslation(description);
		}
	}
	
	/// <summary>
	/// A value indicating whether the item is available in this build.
	/// Hidden items and items targeting the paid build are not available.
	/// </summary>
	public virtual bool IsAvailable
	{
		get
		{
            if (hidden)
            {
				return false;
            }

            // Only Any and Free pass. Items that target the paid build are unavailable here.
            if (requirements.targetBuild != TargetBuild.Any && requirements.targetBuild != TargetBuild.Free)
			{
				return false;
			}
		
			return true;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether the product is restorable.
	/// </summary>
	/// <value><c>true</c> if restore transactions are allowed; otherwise, <c>false</c>.</value>
	public virtual bool AllowRestoreTransactions
	{
		get { return false; }
	}
	
	/******** Properties ********/
	
	/// <summary>
	/// Gets the cost of the item, considering any active discounts or promotions
	/// </summary>
	public int CurrentCost
	{
		get { return m_currentCost; }
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Item"/> is discounted.
	/// </summary>
	public bool IsDiscounted
	{
		get { return m_isDiscounted; }
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Item"/> is new.
	/// </summary>
	/// <value><c>true</c> if this instance or some of its challenges have not been viewed; otherwise, <c>false</c>.</value>
	public bool IsNew
	{
		get		
		{
			SaveGameItem item = SaveGameManager.GetItem(name);
			// An item counts as new again whenever challenges are added beyond the stored viewed
			// count.
			return !item.HasBeenViewed || item.ChallengesViewedCount < challenges.Count;
		}
		set
		{
			SaveGameItem item = SaveGameManager.GetItem(name);
			// Setting to true clears both the viewed flag and the count. Setting to false marks
			// every current challenge as viewed.
			item.HasBeenViewed = !value;
			item.ChallengesViewedCount = (value ? 0 : challenges.Count);
			SaveGameManager.AddExternalModification();
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Item"/> has been used before on command
	/// </summary>
	public bool HasBeenUsed
	{
		get		
		{
			return SaveGameManager.GetItem(name).HasBeenUsed;
		}
		set
		{
			SaveGameManager.GetItem(name).HasBeenUsed = value;
			SaveGameManager.AddExternalModification();
		}
	}
	
	/// <summary>
	/// Determines whether this instance is unlocked by default. Unlocked items have their price tags hidden in the Shop.
	/// </summary>
	/// <value><c>true</c> if this instance is unlocked; otherwise, <c>false</c>.</value>
	public virtual bool Unlocked
	{
		get
		{
			// Ownership is checked first, so an owned item stays unlocked regardless of cost,
			// rank, requirements or hidden.
			if (SaveGameManager.GetItem(name).Count > 0)
			{
				return true;
			}
			
			// If any collections contain this item, and that collection is unlocked, then this item is unlocked.
			if (collections != null && collections.Length > 0)
			{
				for (int i = 0; i < collections.Length; ++i)
				{
					// For a collection, Unlocked may ask this item again. Item_Collection guards
					// that re-entry.
					if (collections[i].Unlocked)
					{
						return true;
					}
				}
			}
			
			// If the item costs something, it is not there by default
			if (CurrentCost > 0)
			{
				return false;
			}
			
			// If the rank requirement has not been met, it is not unlocked.
			if (requirements.rank > RankManager.Instance.CurrentRank)
			{
				return false;
			}
			
			// If an item requirement is present and not unlocked, the item is not unlocked.
			if (requirements.item && !requirements.item.Unlocked)
			{
				return false;
			}
			
            // Hidden items are not unlocked by default
            if (hidden)
            {
                return false;
            }
			
			return true;
		}
	}
	
	/// <summary>
	/// Determines whether this instance is Purchasable through coins through daily or other rewards.
	/// </summary>
	/// <value><c>true</c> if this instance is Purchasable; otherwise, <c>false</c>.</value>
	public virtual bool Purchasable
	{
		get { return !Unlocked; }
	}
	
	/// <summary>
	/// Determines whether this instance is considered in the chest reward pool.
	/// </summary>
	/// <value><c>true</c> if this instance is in the gift pool; otherwise, <c>false</c>.</value>
	public virtual bool IsGiftable
	{
		get
		{
			// A CurrentCost of 0 keeps an item out of the gift pool, even when its giftChance is
			// positive.
			if (IsAvailable && giftChance > 0f && CurrentCost > 0)
			{
				return true;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Determines whether the item, and its associated assets, have finished caching.
	/// Some item classes, such as boosters, do not need to be cached.
	/// </summary>
	/// <value><c>true</c> if this instance is cached; otherwise, <c>false</c>.</value>
	public virtual bool IsCached
	{
		get { return true; }
	}

	/// <summary>
	/// Gets the maximum number of stars awardable by the challenges belonging to this item
	/// </summary>
	/// <value>The max stars.</value>
	public virtual int MaxStars
	{
		get
		{
			int maxStars = 0;
			// Totals all challenges, whether or not they are complete or finalised.
			challenges.ForEach(c => maxStars += c.RewardStars);
			return maxStars;
		}
	}

	/// <summary>
	/// Gets the number of stars awarded by this item's challenges
	/// </summary>
	/// <value>The reward stars.</value>
	public virtual int CurrentStars
	{
		get
		{
			int rewardStars = 0;
			
			foreach (Challenge challenge in challenges)
			{
				if (challenge.IsFinalised)
				{
					rewardStars += challenge.RewardStars;
				}
			}
			
			return rewardStars;
		}
	}
	
	public virtual int PendingStars
	{
		get
		{
			int rewardStars = 0;
			
			foreach (Challenge challenge in challenges)
			{
				// These are challenges that are complete but whose stars are not yet counted in
				// CurrentStars.
				if (challenge.IsComplete && !challenge.IsFinalised)
				{
					rewardStars += challenge.RewardStars;
				}
			}
			
			return rewardStars;
		}
	}

	/******** Virtual Methods ********/
	
	/// <summary>
	/// Sets the config received from the server.
	/// </summary>
	/// <param name="config">Config.</param>
	public virtual void SetConfig(OnlineItemConfig config)
	{
		Config = config;
		// Re-evaluates the price immediately so the new server discount takes effect without
		// waiting for the shop.
		RefreshCurrentCost();
	}
	
	/// <summary>
	/// Gets all unfinalised objectives, to be displayed in the objective list
	/// </summary>
	public virtual void GetAllUnfinalisedObjectives(List<IObjective> objectives)
	{
		// Appends to the caller's list without clearing it. Unavailable items add nothing.
		if (IsAvailable)
		{
			foreach (Challenge challenge in challenges)
			{
				if (challenge.IsComplete && !challenge.IsFinalised)
				{
					objectives.Add(challenge);
				}
			}
		}
	}

	/// <summary>
	/// Runs logic required to determine whether the item is discounted.
	/// </summary>
	protected virtual bool ShouldBeDiscounted()
	{
		// Server config takes full precedence. When it says not discounted, the local discount is
		// ignored even if its flag is on.
		if (Config != null)
		{
			return Config.discounted;
		}
		
		// A local discount needs a positive cost and a set online flag. An empty flag never
		// enables it.
		if (discount.cost <= 0)
		{
			return false;
		}
		
		if (!string.IsNullOrEmpty(discount.onlineFlag) && OnlineManager.Instance.GetConfigFlag(discount.onlineFlag))
		{
			return true;
		}
		
		return false;
	}

	public virtual void Init()
	{}


	/******** Methods ********/
	
	/// <summary>
	/// Refreshes the current cost, which is the value that is considered when displaying the price tag in the shop.
	/// </summary>
	public void RefreshCurrentCost()
	{
		if (ShouldBeDiscounted())
		{
			m_isDiscounted = true;
            
			// The discounted price comes from the same source that decided the discount, config or
			// local.
			if (Config != null)
			{
				m_currentCost = Config.discountCost;
			}
			else
			{
				m_currentCost = discount.cost;
			}
		}
		else
		{
			m_isDiscounted = false;
			m_currentCost = cost;
		}
		// Runs after both the cost and the discounted flag are updated, so overrides see
		// consistent values.
		OnCurrentCostRefreshed();
	}

	/// <summary>
	/// Called after the current cost has been refreshed.
	/// </summary>
	protected virtual void OnCurrentCostRefreshed()
	{}
	

	public virtual void DownloadAssets(System.Action<bool, string> callback)
	{
		// Base items need no download and report success synchronously with an empty message.
		callback(true, string.Empty);
	}

	/// <summary>
	/// Hook for preloading assets specific to the item.
	/// </summary>
	public virtual void PreloadAssets(System.Action<bool, string> callback)
	{
		callback(true, string.Empty);
	}
	
	/// <summary>
	/// Preloads the assets contained in the item's bundles.
	/// </summary>
	public virtual void LoadAssets()
	{
		// References are keyed by this item, so each LoadAssets must be paired with an
		// UnloadAssets.
		BundleManager.Instance.AddReference(bundles, this);
	}
	
	/// <summary>
	/// Unloads the assets contained in the item's bundles.
	/// </summary>
	public virtual void UnloadAssets()
	{
		BundleManager.Instance.RemoveReference(bundles, this);
	}
	
	/// <summary>
	/// Hook called after the item has been instantiated.
	/// </summary>
	public virtual void OnInstantiated()
	{
	}

	/******** Events ********/
		
	protected virtual void OnEnable()
	{}

	protected virtual void OnDisable()
	{}
}
