using UnityEngine;

public class DeepLink_URL : DeepLink {
	public DeepLink_URL(string url) : base(url) {

	}

	public override string Text { 
		get { return "SUPPORT_WEBSITE"; }
	}

	public override bool IsValid { get { return !string.IsNullOrEmpty(Url); } }
	/// <summary>
	/// Cannot be opened again while the previous request is still in progress.
	/// </summary>
	public override bool CanOpen { get { return base.CanOpen && (m_www == null || m_www.isDone); } }

	public override void Open() {
		m_www = new WWW(Url);
	}

	WWW m_www;
}
