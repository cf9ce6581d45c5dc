using UnityEngine;

public class DeepLink_Gift : DeepLink {
	public static string Protocol = "gift://";
	
	public DeepLink_Gift(string url) : base(url) {
		string data = url.Substring(Protocol.Length);
		string[] args = data.Split('/');
		// Too few parts or a count that is not a positive integer leave the item name null, making
		// IsValid false.
		if (args.Length >= 3) {
			// First parameter is now an unique token identifying the transaction
			if (int.TryParse(args[2], out m_itemCount) && m_itemCount > 0) {
				m_transactionId = args[0];
				m_itemName = args[1];
				// A transaction already recorded shows as claimed, and no reward is looked up.
				m_hasBeenClaimed = SaveGameManager.HasTransaction(m_transactionId);
				if(!m_hasBeenClaimed) {
					m_reward = GiftManager.Instance.FindReward(m_itemName, m_itemCount);
				}
			}
		}
	}

	public override string Text { 
		get { return m_hasBeenClaimed ? "NEWS_BUTTON_GIFT_CLAIMED" : "NEWS_BUTTON_GIFT_CLAIM"; }
	}

	public override bool IsValid {	get { return !string.IsNullOrEmpty(m_itemName); } }
	public override bool CanOpen { get { return base.CanOpen && !m_hasBeenClaimed; } }

	public override void Open() {
		AnalyticsManager.SendEvent("claim_gift", new object[]{ "item", m_itemName, "count", m_itemCount} );
		// Set first so CanOpen is false from here on.
		m_hasBeenClaimed = true;

		if( m_reward ) {
			// Prepare popup with free item and show it!
			GUIScreen_HubGift screen = GUIScreen.Get<GUIScreen_HubGift>();
			screen.SetFreeReward( m_reward, m_transactionId );
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, "gift", false, true);
		} else {
			// Earn item
			SaveGameManager.BuyItem(0, m_itemName, m_itemCount, m_transactionId);
			SaveGameManager.Save();
		}
	}

	public static string GenerateURL(string itemName, int itemCount, string transactionId) {
		return string.Format("{0}{1}/{2}/{3}", Protocol, transactionId, itemName, itemCount);
	}
	
	string m_transactionId;
	string m_itemName;
	int m_itemCount;

	Reward m_reward;
	bool m_hasBeenClaimed;
}
