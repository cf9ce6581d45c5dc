using UnityEngine;
using System.Collections.Generic;

public class DeepLink_Store : DeepLink {
	public static string Protocol = "store://";
	
	public DeepLink_Store(string url) : base(url) {
		string param = url.Substring(Protocol.Length);
		// Only "update" and "rate" get their own labels; anything else, even empty, uses the
		// generic one.
		switch (param) {
			case "update": m_text = "STORE_BUTTON_UPDATE"; break;
			case "rate":   m_text = "STORE_BUTTON_RATE";   break;
			default:       m_text = "STORE_BUTTON_OPEN";   break;
		}
	}

	public override string Text { 
		get { return m_text; }
	}

	public override void Open() {
		StoreManager.Instance.OpenStore();
	}

	string m_text;
	static Dictionary<string, int> nl;
}
