using UnityEngine;

/// <summary>
/// Name row for one online account; unlinked accounts show a localised placeholder with a faded
/// icon and a disabled button.
/// </summary>
public class GUIElement_HubAccountPlayerName : GUIElement_Base
{
	public UISprite accountSprite;
	public string disconnectedNameText = "NOT_CONNECTED";
	public float accountSpriteDisabledOpacity;
	public UILabel playerName;
	public GUIButton button;

	private OnlineAccount m_account;

	public OnlineAccount Account
	{
		get { return m_account; }
	}

	public bool IsAccountNameValid
	{
		// Setup must run before this is read; with no account assigned it throws.
		get { return m_account.IsLinked; }
	}

	public bool IsSelected
	{
		get { return button.IsSelected; }
		set { button.IsSelected = value; }
	}

	public void Setup(OnlineAccount account)
	{
		m_account = account;

		accountSprite.spriteName = m_account.iconName;

		if(IsAccountNameValid)
		{
			accountSprite.alpha = 1f;
			playerName.text = m_account.AccountName;
			button.IsDisabled = false;
		}
		else
		{
			accountSprite.alpha = accountSpriteDisabledOpacity;
			// Passed as a localisation term rather than shown as literal text.
			GUIUtils.SetTerm(playerName, disconnectedNameText);
			button.IsDisabled = true;
		}
	}
}
