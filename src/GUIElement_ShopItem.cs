using UnityEngine;

/// <summary>
/// Shop tile showing an item's locked, unlocked or equipped look with new and discount badges.
/// </summary>
[System.Serializable]
public class GUIElement_ShopItem : GUIElement_Base
{
	public float lockedIconAlpha = 0.5f;
	public UISprite iconSprite;
	public UILabel nameLabel;
	public GUIButton button;
	public GUIButtonTheme unlockedButtonTheme;
	public GUIButtonTheme equippedButtonTheme;
	public GUIButtonTheme lockedButtonTheme;
	public UIWidget lockedWidget;
	public UIWidget equippedWidget;
	public UIDragScrollView dragScrollView;
	public GameObject newObject;
	public GameObject discountedObject;
	private Item m_item;
	private bool m_isEquipped;
	private bool m_isSelected;
	
	
	//----------------//
	// Public members //
	//----------------//

	public int SortIndex
	{
		get;
		set;
	}

	public Item Item
	{
		get { return m_item; }
		set
		{
			// Assigning an item resets equip and selection state.
			m_item = value;
			m_isEquipped = false;
			m_isSelected = false;

			button.toggleMode = GUIButton.ToggleMode.None;
			button.IsSelected = false;

			iconSprite.spriteName = m_item.iconName;
			GUIUtils.SetTerm(nameLabel, m_item.displayName);
			UpdateColourAndLayout();

			// Setup "new" item sprite
			bool isNew = m_item.IsNew;
			bool hasUnlock = m_item.Unlocked;
			bool hasDiscount = m_item.IsDiscounted;
			// The new badge is hidden for unlocked or discounted items.
			if (isNew && !hasUnlock && !hasDiscount)
			{
				this.newObject.SetActive(true);
				this.newObject.transform.localScale = Vector3.one;

				Go.killAllTweensWithTarget(this.newObject.transform);
			}
			else
			{
				this.newObject.SetActive(false);
			}
			
			if (hasDiscount && m_item.Purchasable)
			{
				this.discountedObject.SetActive(true);
				this.discountedObject.transform.localScale = Vector3.one;

				Go.killAllTweensWithTarget(this.discountedObject.transform);
			}
			else
			{
				this.discountedObject.SetActive(false);
			}
		}
	}
	
	public bool IsEquipped
	{
		get { return m_isEquipped; }
		set
		{
			// Boosters can never show as equipped.
			m_isEquipped = value;
			if (m_item is Item_Booster)
			{
				m_isEquipped = false;
			}
			UpdateColourAndLayout();
		}
	}
	
	public bool IsSelected
	{
		get { return m_isSelected; }
		set
		{
			m_isSelected = value;
			UpdateColourAndLayout();
			
			button.toggleMode = m_isSelected ? GUIButton.ToggleMode.MomentarySelected : GUIButton.ToggleMode.None;
			button.IsSelected = m_isSelected;
			
			// No longer new, so remove the top right "new" icon
			if (value && m_item.IsNew)
			{
				m_item.IsNew = false;
				if (newObject.activeSelf)
				{
					Go.to(this.newObject.transform, 0.15f, new GoTweenConfig().scale(0).setEaseType(GoEaseType.Linear).onComplete(t => { this.newObject.SetActive(false); }));
				}
			}
		}
	}
	
	public void UpdateAfterPurchase()
	{
		UpdateColourAndLayout();
	}
	
	
	//----------------//
	// Private method //
	//----------------//
	
	private void UpdateColourAndLayout()
	{
		if (!m_item.Purchasable && this.discountedObject.activeSelf)
		{
			Go.to(this.discountedObject.transform, 0.15f, new GoTweenConfig().scale(0).setEaseType(GoEaseType.Linear).onComplete(t => { this.discountedObject.SetActive(false); }));
		}
		
		bool unlocked = m_item.Unlocked;
		// Unlocked non-consumables always look equipped.
		if (m_isEquipped || (m_item is Item_NonConsumableProduct && unlocked))
		{
			button.Theme = equippedButtonTheme;
			lockedWidget.enabled = false;
			equippedWidget.enabled = true;
			iconSprite.alpha = 1.0f;
		}
		else if (unlocked)
		{
			button.Theme = unlockedButtonTheme;
			lockedWidget.enabled = false;
			equippedWidget.enabled = false;
			iconSprite.alpha = 1.0f;
		}
		else
		{
			button.Theme = lockedButtonTheme;
			lockedWidget.enabled = true;
			equippedWidget.enabled = false;
			iconSprite.alpha = lockedIconAlpha;
		}
	}
}
