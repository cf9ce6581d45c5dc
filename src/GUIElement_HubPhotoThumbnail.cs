using UnityEngine;

/// <summary>
/// One photo in the photo list: its thumbnail is loaded while the element is active, so only the
/// thumbnails scrolled into view hold a texture.
/// </summary>
public class GUIElement_HubPhotoThumbnail : GUIElement_Base
{
	public GUIButton button;
	public UITexture thumbnail;
	public GameObject newObject;

	private int m_screenshotId = -1;
	private bool m_isLoaded;

	public int ScreenshotId
	{
		get { return m_screenshotId; }
		set
		{
			Unload();
			m_screenshotId = value;
			Load();
		}
	}

	public bool IsSelected
	{
		get { return button.IsSelected; }
		set { button.IsSelected = value; }
	}

	/// <summary>
	/// A photo not viewed yet shows the "new" marker.
	/// </summary>
	public bool IsNew
	{
		get { return newObject.activeSelf; }
		set { newObject.SetActive(value); }
	}

	private void Load()
	{
		if (!m_isLoaded && m_screenshotId >= 0 && isActiveAndEnabled)
		{
			Singleton<ScreenshotManager>.Instance.LoadThumbnailImage(thumbnail, m_screenshotId);
			m_isLoaded = true;
		}
	}

	private void Unload()
	{
		if (m_isLoaded)
		{
			Singleton<ScreenshotManager>.Instance.UnloadThumbnailImage(thumbnail, m_screenshotId);
			m_isLoaded = false;
		}
	}

	private void OnEnable()
	{
		Load();
	}

	private void OnDisable()
	{
		Unload();
	}
}
