using UnityEngine;

public class DeepLink_News : DeepLink {
	public static string Protocol = "news://";

	public DeepLink_News(string url) : base(url) {

	}

	public override string Text { get { return "TITLE_NEWS"; } }

	public override void Open() {
		GUIScreenManager.PushScreen<GUIScreen_HubNews>();
	}
}
