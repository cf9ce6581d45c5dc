using UnityEngine;

public class GUIElement_GameBooster : GUIElement_Base
{
	public UISprite     iconSprite;
	public UILabel      countLabel;
	public GameObject   emptyObject;
	public GUIButton    button;

	private Item_Booster m_boosterItem;
	public Item_Booster BoosterItem
	{
		get
		{
			return m_boosterItem;
		}

		set
		{
			// The setter refreshes the display; a null item throws and counts are read only when
			// set.
			m_boosterItem = value;

			iconSprite.spriteName = m_boosterItem.iconName;

			// A count of zero or less shows the empty marker in place of the number.
			if (m_boosterItem.CurrentCount > 0)
			{
				// Grouped digits, so 1200 shows as "1,200" in an English culture.
				countLabel.text = m_boosterItem.CurrentCount.ToString("N0");
				countLabel.enabled = true;
				emptyObject.SetActive(false);
			}
			else
			{
				countLabel.enabled = false;
				emptyObject.SetActive(true);
			}
		}
	}
}
