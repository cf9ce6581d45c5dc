using UnityEngine;

public class DeepLink_Event : DeepLink {
	public static string Protocol = "event://";
	
	public DeepLink_Event(string url) : base(url) {
		m_eventId = url.Substring(Protocol.Length);
	}

	public override string Text { 
		get { return "NEWS_BUTTON_OPEN_EVENT"; }
	}
	
	public override bool IsValid {
		get {
			return MissionManager.Instance.Events.Find(delegate(OnlineEvent e) { return e.Id == m_eventId; }) != null;
		}
	}

	public override void Open() {

	}

	string m_eventId;

}
