using UnityEngine;
using I2.Loc;

public class GUILinkLabel : MonoBehaviour
{
	public string url;
	public UILabel label;

	private void OnEnable()
	{
		// The URL is a format string, and {0} is replaced with the current language code.
		label.text = string.Format(url, LocalizationManager.CurrentLanguageCode);
	}
}
