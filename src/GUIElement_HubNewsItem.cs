using UnityEngine;
using System.Collections;

/// <summary>
/// Shows one news item: title, body, picture and the button of its link. With a controller the
/// link button holds the focus: left and right move between items, up and down scroll the body.
/// </summary>
public class GUIElement_HubNewsItem : MonoBehaviour
{
	const string ResourceImageProtocol = "res://";

	public UILabel titleLabel;
	public UILabel bodyLabel;
	public UITexture image;
	public UIWidget background;
	public GUIButton linkButton;
	public UILabel linkLabel;
	public float scrollAmount = 0.2f;

	public System.Action NavigatedLeft;
	public System.Action NavigatedRight;
	public System.Action<float> Scrolled;
	public System.Action<bool> Focused;

	private DeepLink m_link;

	public void Setup(OnlineNewsItem item)
	{
		titleLabel.text = item.Title;
		bodyLabel.text = item.Body;

		// Stops an image download left from an earlier Setup, so its late texture cannot replace
		// this item's picture. The texture is cleared for the same reason.
		StopAllCoroutines();
		image.mainTexture = null;
		if (item.ImageUrl.StartsWith(ResourceImageProtocol))
		{
			image.mainTexture = Resources.Load<Texture2D>(item.ImageUrl.Substring(ResourceImageProtocol.Length));
		}
		else if (!string.IsNullOrEmpty(item.ImageUrl))
		{
			StartCoroutine(LoadImage(item.ImageUrl));
		}

		m_link = DeepLink.CreateFromNewsLink(item, item.LinkUrl);
		bool hasLink = m_link != null && m_link.IsValid;
		linkButton.gameObject.SetActive(hasLink);
		if (hasLink)
		{
			GUIUtils.SetTerm(linkLabel, m_link.Text);
		}
	}

	private IEnumerator LoadImage(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		// If the download fails, the picture stays empty.
		if (string.IsNullOrEmpty(www.error))
		{
			// The 2x2 size is only a placeholder, since loading the image resizes the texture to
			// the image's own size.
			Texture2D texture = new Texture2D(2, 2);
			www.LoadImageIntoTexture(texture);
			image.mainTexture = texture;
		}
	}

	private void Awake()
	{
		linkButton.Clicked += OnLinkClicked;
		linkButton.CustomNavigate = OnLinkNavigate;
		linkButton.Focused += OnLinkFocused;
	}

	private void OnLinkClicked(GUIButton button)
	{
		if (m_link != null && m_link.CanOpen)
		{
			m_link.Open();
		}
	}

	private bool OnLinkNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		switch (navigationDir)
		{
		case GUINavigationDir.Left:
			if (NavigatedLeft != null)
				NavigatedLeft();
			break;
		case GUINavigationDir.Right:
			if (NavigatedRight != null)
				NavigatedRight();
			break;
		// Up passes +scrollAmount and Down passes the negative. The listener decides what the sign
		// means.
		case GUINavigationDir.Up:
			if (Scrolled != null)
				Scrolled(scrollAmount);
			break;
		case GUINavigationDir.Down:
			if (Scrolled != null)
				Scrolled(-scrollAmount);
			break;
		}
		// Returns true for every direction, including ones not listed here.
		return true;
	}

	private void OnLinkFocused(GUIButton button, bool isFocused)
	{
		if (Focused != null)
			Focused(isFocused);
	}
}
