using UnityEngine;
using System.Collections.Generic;

public class GUIScreen_Promo : GUIScreen
{
	//-----------------------------------------------
	// Constants
	//-----------------------------------------------
	private const string ViewedKeyBase = "promo_viewed_";
	
	//-----------------------------------------------
	// Inspector
	//-----------------------------------------------
	public GUITransition[]	mainTransitions;
	
	//-----------------------------------------------
	// Inspector - Image
	//-----------------------------------------------
	public TextureResourceLoader	textureResourceLoader;
	public UITexture				imageTexture;
	public UILabel					descriptionLabel;
	
	//-----------------------------------------------
	// Inspector - Collection
	//-----------------------------------------------
	public GUIElementList	collectionItemList;
	public GUIButton		collectionButton;
	public UILabel			collectionNameLabel;
	public UISprite			collectionIconSprite;
	public GameObject		collectionDiscountedObject;
	
	//-----------------------------------------------
	// Private variables
	//-----------------------------------------------
	private List<Item_Collection> m_collectionQueue = new List<Item_Collection>();
	
	//-----------------------------------------------
	// Properties
	//-----------------------------------------------
	public bool ShouldShow
	{
		get
		{
			// Not enough?
			if (Singleton<RankManager>.Instance.CurrentRank < minRankToShow)
			{
				return false;
			}
			
			return (m_collectionQueue.Count > 0);
		}
	}

	[Header("Promo")]
	public int minRankToShow = 3;

	// The collection item that is shown at the moment.
	private Item_Collection m_currentCollection = null;
	
	private bool m_isHidingCollection = false;
	
	//-----------------------------------------------
	// Debug Methods
	//-----------------------------------------------
	public void DebugResetViewed()
	{
		Item[] collections = ItemManager.Instance.GetItemSet("collection").items;
		for (int i = 0; i < collections.Length; ++i)
		{
			// This cast assumes every item in the "collection" set is an Item_Collection; any
			// other type throws.
			Item_Collection collection = (Item_Collection)collections[i];
			SetCollectionViewed(collection, false);
		}
		
		SaveGameManager.Save();
		OnConfigChanged();
	}
	
	//-----------------------------------------------
	// Setters / Getters
	//-----------------------------------------------
	private void SetCollectionViewed(Item_Collection collection, bool value)
	{
		SaveGameManager.SetString(ViewedKeyBase + collection.name, value ? "true" : "false");
	}
	
	private bool GetCollectionViewed(Item_Collection collection)
	{
		// Any stored value other than "true", or no stored value, reads as not viewed.
		return (SaveGameManager.GetString(ViewedKeyBase + collection.name, "false") == "true");
	}
	
	//-----------------------------------------------
	// Other Methods
	//-----------------------------------------------
	private void LoadNext()
	{
		// An empty queue closes the screen, so opening with nothing queued pops straight back.
		if (m_collectionQueue.Count <= 0)
		{
			GUIScreenManager.PopScreen();
			return;
		}

		// Take the next collection from the queue.
		m_currentCollection = m_collectionQueue[0];
		// The collection is dequeued and marked viewed before it is displayed, so backing out or
		// closing still counts as seen.
		m_collectionQueue.RemoveAt(0);
		
		// Mark as viewed so it wont show again. Only want to show a collection once per user.
		SetCollectionViewed(m_currentCollection, true);
		SaveGameManager.Save();
		
		// Set the collection information. Description and contained items.
		GUIUtils.SetTerm(descriptionLabel, m_currentCollection.promoDescription);

		collectionIconSprite.spriteName = m_currentCollection.iconName;
		GUIUtils.SetTerm(collectionNameLabel, m_currentCollection.displayName);

		// Discounts display
		collectionDiscountedObject.SetActive(m_currentCollection.IsDiscounted);

		collectionItemList.ClearElements();

		foreach (var item in m_currentCollection.items)
		{
			var sprite = collectionItemList.AddElement<GUIElement_Sprite>();
			sprite.sprite.spriteName = item.iconName;
		}

		collectionItemList.UpdateElementPositions();

		// describes what promo image to load for the current collection
		textureResourceLoader.TextureName = m_currentCollection.promoImageName;
		

		// promoImageIndex 0 picks the upper half of the texture (v from 0.5 to 1.0); any other
		// value picks the lower half. Each promo image holds two artworks stacked vertically.
		imageTexture.uvRect = new Rect(	0.0f, 
									m_currentCollection.promoImageIndex == 0 ? 0.5f : 0.0f, 
									1.0f, 
									0.5f);
		
		m_isHidingCollection = false;
	}
	
	//-----------------------------------------------
	// GUIScreen Overrides
	//-----------------------------------------------
	public override void OnOpening()
	{
		base.OnOpening();
		m_isHidingCollection = false;
	}

	public override void OnOpened()
	{
		base.OnOpened();
		collectionButton.Clicked += OnCollectionButtonClicked;
		LoadNext();
	}

	public override void OnClosing()
	{
		base.OnClosing();
		collectionButton.Clicked -= OnCollectionButtonClicked;
	}

	public override void OnClosed()
	{
		base.OnClosed();
		// Clearing the texture name releases the promo image while the screen is closed.
		textureResourceLoader.TextureName = string.Empty;
	}
	
	public override bool OnBack()
	{
		if (m_collectionQueue.Count == 0)
		{
			return GUIScreenManager.PopScreen();
		}

		// Back hides the current promo instead of closing while more collections are queued;
		// OnUpdate loads the next one once the first transition reports hidden.
		GUITransitionUtils.HideAll(mainTransitions);
		m_isHidingCollection = true;
		return true;
	}
	
	private void OnCollectionButtonClicked(GUIButton button)
	{
		GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
		// The shop opens with the promoted collection preselected, replacing this screen on the
		// stack.
		shopScreen.SelectItem(m_currentCollection);
		GUIScreenManager.PopAndPushScreen(shopScreen);
	}
	
	private void OnConfigChanged()
	{
		// Build queue :
		// - if collection is locked and not seen
		// - server flag for collection is enabled too
		// Cannot call LoadNext cos this function might called In ItemManager in a different thread than UnityMainThread :(
		m_collectionQueue.Clear();
		Item[] collections = ItemManager.Instance.GetItemSet("collection").items;
		for (int i = 0; i < collections.Length; ++i)
		{
			Item_Collection collection = (Item_Collection)collections[i];
			
			// Owned collections, ones that cannot be bought and ones without a promo image are
			// never queued.
			if(collection.Unlocked)
				continue;
			if(!collection.CanBePurchased)
				continue;
			if(string.IsNullOrEmpty(collection.promoImageName))
				continue;
			
			if (OnlineManager.Instance.GetConfigFlag(collection.discount.onlineFlag))
			{
				if (!GetCollectionViewed(collection))
				{
					m_collectionQueue.Add(collection);
				}
			}
			else
			{
				// Clearing the viewed flag while the online flag is off means the promo shows
				// again once the flag is turned back on.
				SetCollectionViewed(collection, false);
			}
		}
	}

	public override void OnStart()
	{
		// Subscribing here keeps the queue rebuilt on every config change; the immediate call
		// covers a config already received before this screen started.
		OnlineManager.Instance.ConfigChanged += OnConfigChanged;

		if (OnlineManager.Instance.IsLoggedIn)
		{
			OnConfigChanged();
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if (m_isHidingCollection)
		{
			// Only the first transition is polled, so it should be the last one to finish hiding.
			if (mainTransitions[0].IsHidden)
			{
				LoadNext();
			}
		}
		else if (textureResourceLoader.IsLoaded)
		{
			GUITransitionUtils.ShowAll(mainTransitions);
		}
	}
}
