using UnityEngine;

public class GUILinkConflictPlayer : MonoBehaviour
{
	public UISprite iconSprite;
	public UILabel nameLabel;
	public UILabel rankLabel;
	public UILabel starCountLabel;
	public UILabel coinCountLabel;
	public GUIButton button;
	public GUIElementList accountList;

	public void Setup(OnlinePlayer player, OnlineAccount strikeoutAccount)
	{
		// Set icon
		var playerAvatar = ItemManager.Instance.GetItem("avatar", player.avatar);
		if (playerAvatar)
		{
			iconSprite.spriteName = playerAvatar.iconName;
		}

		// Set name and other various stats
		nameLabel.text = string.IsNullOrEmpty(player.name) ? SaveGameManager.DefaultPlayerName : player.name;
		rankLabel.text = player.rank.ToString();
		starCountLabel.text = player.stars.ToString();
		coinCountLabel.text = player.coins.ToString("N0");

		// Show account icons
		accountList.ClearElements();
		// The account that would be dropped in the conflict is drawn struck out.
		foreach (var accountInfo in player.accounts)
		{
			var element = accountList.AddElement<GUIElement_AccountLinkConflictAccount>();
			element.Setup(accountInfo.name, accountInfo.account.iconName, accountInfo.account == strikeoutAccount);
		}
		accountList.UpdateElementPositions();
	}
}
