using UnityEngine;

public class DeepLink_Shop : DeepLink {
	public static string Protocol = "shop://";

	public DeepLink_Shop(string url) : base(url) {
		string itemName = url.Substring(Protocol.Length);
		m_item = ItemManager.Instance.GetItem(itemName);
		// The same name is looked up as both a shop item and a main mission; either one makes the
		// link valid.
		m_mission = MissionManager.Instance.mainMissions.Find((Mission m) => m.name == itemName);
	}

	public override string Text { 
		get { return "TITLE_SHOP"; }
	}
	
	public override bool IsValid {
		get { return m_item != null || m_mission != null; }
	}
	
	public override void Open() {
		// A matching mission wins over a shop item of the same name.
		if (m_mission) {
            GUIScreen_HubMainMissions screen = GUIScreen.Get<GUIScreen_HubMainMissions>();
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, "map", false, false);
		    screen.SelectMission(m_mission);
            return;
		}

		GUIScreen_HubShop screenShop = GUIScreen.Get<GUIScreen_HubShop>();
		screenShop.SelectItem(m_item);
		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screenShop, "shop", false, false);
	}

	public static string GenerateURL(Item item) {
		return Protocol + item.name;
	}

	Item m_item;
    Mission m_mission;
}
