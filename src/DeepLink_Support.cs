using UnityEngine;

public class DeepLink_Support : DeepLink {
	public static string Protocol = "support://";

	public DeepLink_Support(string url) : base(url) {
		m_data = url.Substring(Protocol.Length);
	}

	public override string Text { 
		get { return "NEWS_BUTTON_REPLY"; }
	}
	
	public override void Open() {
		GUIScreen_HubSupport screen = GUIScreen.Get<GUIScreen_HubSupport>();
		screen.ShowForLink(m_data);
	}

	string m_data;
}
