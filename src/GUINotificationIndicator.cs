using UnityEngine;

public class GUINotificationIndicator : MonoBehaviour {
	public UILabel label;

	/// <summary>
	/// MinValue ensures the first assignment always counts as a change and updates the display.
	/// </summary>
	private int m_count = int.MinValue;
	public int Count {
		get {
			return m_count;
		}
		set {
			if (m_count != value) {
				m_count = value;
				// Zero or negative counts hide the whole indicator; N0 adds group separators, e.g.
				// 1234 shows as "1,234".
				if (m_count > 0) {
					label.text = m_count.ToString("N0");
					gameObject.SetActive(true);
				} else {
					gameObject.SetActive(false);
				}
			}
		}
	}
}
