using UnityEngine;

public class GUIPlayerIdLabel : MonoBehaviour {
	public UILabel label;
	public string text = "SETTINGS_PLAYER";

	private void OnEnable() {
		// The label is left blank when offline or logged out, so no stale id shows.
		if (OnlineManager.Instance && OnlineManager.Instance.IsLoggedIn) {
			GUIUtils.SetTerm(label, text, new object[] { OnlineManager.Instance.LastPlayerId });
		} else {
			label.text = string.Empty;
		}
	}
}
