using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Owns the photo list and its index file, and keeps a per-photo reference entry that lists the
/// materials and UI textures showing it; the Loader coroutine loads or frees textures to match
/// those lists.
/// </summary>
public class ScreenshotManager : Singleton<ScreenshotManager>
{
	[Serializable]
	public class QualitySettings
	{
		public int imageHight		= 1024;
		public int antiAliasing		= 1;
		public int jpgEncodeQuality = 90;
	}
	
	/// <summary>
	/// Used unless HighQualityPhotosEnabled is set, in which case highQualitySettings is used for
	/// capture height, anti-aliasing and JPEG quality.
	/// </summary>
	public QualitySettings defaultQualitySettings;
	public QualitySettings highQualitySettings;
	
	public bool HighQualityPhotosEnabled
	{
		get
		{
			// An unset key reads as 0, so high quality is off until it is set.
			return PlayerPrefs.GetInt("high_quality_photos") == 1;
		}
		set
		{
			PlayerPrefs.SetInt("high_quality_photos", value ? 1 : 0);
		}
	}

	public class Screenshot
	{
		public int screenshotId;
		public string imageName;
		public int imageWidth;
		public int imageHeight;
		public string thumbnailName;
		public int thumbnailWidth;
		public int thumbnailHeight;
		public string mission;
		public string costume;
		public int score;
		public int viewCount;
	}
	
	/// <summary>
	/// Largest id in the list, or 0 when the list is empty.
	/// </summary>
	private int m_recentScreenshotId;
	private List<Screenshot> m_screenshots = new List<Screenshot>();
	public List<Screenshot> Screenshots{get{return m_screenshots;}}
	
	public int ScreenshotCount{get{return m_screenshots.Count;}}

	public int RecentScreenshotId{get{return m_recentScreenshotId;}}
	
	public void AddScreenshotViewCount(int screenshotId)
	{
		Screenshot screenshot = m_screenshots.Find(s => s.screenshotId == screenshotId);
		if (screenshot != null)
		{
			++screenshot.viewCount;
			SaveMetadata();
		}
	}
	
	/// <summary>
	/// Only photos with a view count of 0 are raised to 1, so counts already above 1 are kept and
	/// the file is rewritten only when something changed.
	/// </summary>
	public void MarkAllScreenshotsViewed()
	{
		bool updated = false;
		for (int i = 0; i < m_screenshots.Count; ++i)
		{
			if (m_screenshots[i].viewCount == 0)
			{
				m_screenshots[i].viewCount = 1;
				updated = true;
			}
		}
		
		if (updated)
		{
			SaveMetadata();
		}
	}
	
	public delegate CameraTarget CameraTargetCallback();
	public float aspectRatio = 1.0f;
	public int thumbnailImageSize = 256;

	private struct CoroutineData
	{
		public Action<int> screenshotTakenCallback;
		public float xOffsetPercentage;
		public bool useQualityThumbnail;
		public CameraTargetCallback mainCameraTargetCallback; // ? camera target kept here while taking screenshot to prevent camera transitions
	}

	public void TakeScreenshot(Action<int> screenshotTakenCallback, float xOffsetPercentage, CameraTargetCallback mainCameraTargetCallback)
	{
		CoroutineData coroutineData = new CoroutineData();
		coroutineData.screenshotTakenCallback = screenshotTakenCallback;
		coroutineData.xOffsetPercentage = xOffsetPercentage;
		coroutineData.useQualityThumbnail = false;
		coroutineData.mainCameraTargetCallback = mainCameraTargetCallback;
		StartCoroutine("ScreenshotCoroutineRenderTexture", coroutineData);
	}

	/// <summary>
	/// Live state for one photo: the textures loaded for it and every material or UI texture
	/// showing it, so the loader knows when to load and when to free.
	/// </summary>
	public class ScreenshotReference
	{
		public ScreenshotReference(Screenshot screenshot)
		{
			this.screenshotId = screenshot.screenshotId;
			this.screenshot = screenshot;
		}

		public int screenshotId;
		public Screenshot screenshot; // ? metadata
		public Texture2D image;
		public Texture2D thumbnail;
		public List<Material> materials = new List<Material>();
		public List<Material> thumbnailMaterials = new List<Material>();
		public List<UITexture> uiTextures = new List<UITexture>();
		public List<UITexture> thumbnailUITextures = new List<UITexture>();
	}

	private List<ScreenshotReference> m_screenshotReferences = new List<ScreenshotReference>();

	/// <summary>
	/// Registers the material as a user of the full image; if the image is not loaded yet, the
	/// Loader assigns it once loading ends. Registering the same material twice is ignored, and an
	/// unknown id does nothing.
	/// </summary>
	public void LoadImage(Material material, int screenshotId)
	{
		ScreenshotReference reference = FindReference(screenshotId);
		if (reference != null)
		{
			if (reference.materials.Contains(material))
			{
				return;
			}
		}
		else
		{
			reference = CreateReference(screenshotId);
			if (reference == null)
			{
				return;
			}
		}

		reference.materials.Add(material);
		
		if (reference.image)
		{
			AssignTexture(material, reference.image);
		}
	}

	/// <summary>
	/// Clears the texture even when the id has no reference, so a caller never keeps a texture that
	/// the Loader may destroy.
	/// </summary>
	public void UnloadImage(Material material, int screenshotId)
	{
		ScreenshotReference reference = FindReference(screenshotId);
		if (reference != null)
		{
			reference.materials.Remove(material);
		}
		material.mainTexture = null;
	}

	public void LoadThumbnailImage(Material material, int screenshotId)
	{
		ScreenshotReference reference = FindReference(screenshotId);
		if (reference != null)
		{
			if (reference.thumbnailMaterials.Contains(material))
			{
				return;
			}
		}
		else
		{
			reference = CreateReference(screenshotId);
			if (reference == null)
			{
				return;
			}
		}
		
		reference.thumbnailMaterials.Add(material);
		
		if (reference.thumbnail)
		{
			AssignTexture(material, reference.thumbnail);
		}
	}
	
	public void UnloadThumbnailImage(Material material, int screenshotId)
	{
		ScreenshotReference reference = FindReference(screenshotId);
		if (reference != null)
		{
			reference.thumbnailMaterials.Remove(material);
		}
		material.mainTexture = null;
	}
	
	public void LoadImage(UITexture uiTexture, int screenshotId)
	{
		ScreenshotReference reference = FindReference(screenshotId);
		if (reference != null)
		{
			if (reference.uiTextures.Contains(uiTexture))
			{
				return;
			}
		}
		else
		{
			reference = CreateReference(screenshotId);
			if (reference == null)
			{
				return;
			}
		}
		
		reference.uiTextures.Add(uiTexture);
		
		if (reference.image)
		{
			AssignTexture(uiTexture, reference.image);
		}
	}
	
	public void UnloadImage(UITexture uiTexture, int screenshotId)
	{
		ScreenshotReference reference = FindReference(screenshotId);
		if (reference != null)
		{
			reference.uiTextures.Remove(uiTexture);
		}
		uiTexture.mainTexture = null;
	}

	public void LoadThumbnailImage(UITexture uiTexture, int screenshotId)
	{
		ScreenshotReference reference = FindReference(screenshotId);
		if (reference != null)
		{
			if (reference.thumbnailUITextures.Contains(uiTexture))
			{
				return;
			}
		}
		else
		{
			reference = CreateReference(screenshotId);
			if (reference == null)
			{
				return;
			}
		}
		
		reference.thumbnailUITextures.Add(uiTexture);
		
		if (reference.thumbnail)
		{
			AssignTexture(uiTexture, reference.thumbnail);
		}
	}

	public void UnloadThumbnailImage(UITexture uiTexture, int screenshotId)
	{
		ScreenshotReference reference = FindReference(screenshotId);
		if (reference != null)
		{
			reference.thumbnailUITextures.Remove(uiTexture);
		}
		uiTexture.mainTexture = null;
	}

	/// <summary>
	/// Deletes only files listed in the index; the in-memory reference entries are left for the
	/// Loader to drop once they are unused.
	/// </summary>
	public void DeleteAllImages()
	{
		foreach (var screenshot in m_screenshots)
		{
			string imagePath = GetImageFullPath(screenshot.screenshotId);
			if (File.Exists(imagePath))
			{
				File.Delete(imagePath);
			}

			string thumbnailPath = GetThumbnailImageFullPath(screenshot.screenshotId);
			if (File.Exists(thumbnailPath))
			{
				File.Delete(thumbnailPath);
			}
		}
		
		m_screenshots.Clear();
		m_recentScreenshotId = 0;
		SaveMetadata();
	}
	
	public void DeleteImage(int screenshotId)
	{
		Screenshot screenshot = m_screenshots.Find(s => s.screenshotId == screenshotId);
		if (screenshot != null)
		{
			string imagePath = GetImageFullPath(screenshotId);
			if (File.Exists(imagePath))
			{
				File.Delete(imagePath);
			}
			
			string thumbnailPath = GetThumbnailImageFullPath(screenshotId);
			if (File.Exists(thumbnailPath))
			{
				File.Delete(thumbnailPath);
			}
			
			m_screenshots.Remove(screenshot);
			SaveMetadata();
			
			// Deleting the newest photo makes the largest remaining id the recent one, or 0 when
			// none remain.
			if (screenshotId == m_recentScreenshotId)
			{
				m_recentScreenshotId = 0;
				foreach (Screenshot s in m_screenshots)
				{
					m_recentScreenshotId = Mathf.Max(m_recentScreenshotId, s.screenshotId);
				}
			}
		}
	}

	private static string BaseScreenshotPath
	{
		get
		{
			return Application.persistentDataPath + "/";
		}
	}

	private static string GetImageName(int screenshotId)
	{
		// The id is padded to ten digits (42 becomes 0000000042) so names sort in id order.
		return "ski_safari_2_screenshot_" + screenshotId.ToString("D010") + ".jpg";
	}

	private static string GetThumbnailImageName(int screenshotId)
	{
		return "ski_safari_2_screenshot_" + screenshotId.ToString("D010") + "_thumb.jpg";
	}
	
	private static string GetMetadataPath()
	{
		return Application.persistentDataPath + "/index.dat";
	}

	/// <summary>
	/// Returns an empty string for an unknown id, and File.Exists is false for that, so the delete
	/// and id-search code skips it.
	/// </summary>
	public string GetImageFullPath(int screenshotId)
	{
		var screenshot = m_screenshots.Find(s => s.screenshotId == screenshotId);
		if (screenshot != null && ! string.IsNullOrEmpty(screenshot.imageName))
		{
			return BaseScreenshotPath + screenshot.imageName;
		}
		else
		{
			return string.Empty;
		}
	}
	
	public string GetThumbnailImageFullPath(int screenshotId)
	{
		var screenshot = m_screenshots.Find(s => s.screenshotId == screenshotId);
		if (screenshot != null && ! string.IsNullOrEmpty(screenshot.thumbnailName))
		{
			return BaseScreenshotPath + screenshot.thumbnailName;
		}
		else
		{
			return string.Empty;
		}
	}

	public static bool IsSharingAvailable()
	{
		return !PlatformUtils.IsAndroidTV ();

	}

	[Header("Share")]
	public string shareText = "SHARE_PHOTO_TEXT";
	public string shareTitle = "SHARE_PHOTO_TITLE";
	public string shareNativePromptText = "SHARE_PHOTO_NATIVEPROMPT";
	
	public void ShareScreenshot(int screenshotId)
	{
		try
		{
			// Exceptions from the native share call are dropped, so a failed share leaves the game
			// running.
			string screenshotPath = ScreenshotManager.Instance.GetImageFullPath(screenshotId);
			if (string.IsNullOrEmpty(screenshotPath))
				return;

			Prime31.EtceteraAndroid.shareWithNativeShareIntent(
				GUIUtils.GetTermTranslation(shareText),
				GUIUtils.GetTermTranslation(shareTitle),
				GUIUtils.GetTermTranslation(shareNativePromptText),
			    screenshotPath
			    );
		}
		catch(Exception)
		{
		}
	}

	public bool IsScreenshotReady(int screenshotId)
	{
		Screenshot screenshot = m_screenshots.Find(s => s.screenshotId == screenshotId);
		return ! (screenshot == null);
	}

	private Screenshot FindScreenshot(int screenshotId)
	{
		for (int i = 0; i < m_screenshots.Count; ++i)
		{
			if (m_screenshots[i].screenshotId == screenshotId)
			{
				return m_screenshots[i];
			}
		}
		
		return null;
	}

	private ScreenshotReference FindReference(int screenshotId)
	{
		for (int i = 0; i < m_screenshotReferences.Count; ++i)
		{
			if (m_screenshotReferences[i].screenshotId == screenshotId)
			{
				return m_screenshotReferences[i];
			}
		}
		
		return null;
	}
	
	private ScreenshotReference CreateReference(int screenshotId)
	{
		Screenshot screenshot = FindScreenshot(screenshotId);
		if (screenshot == null)
		{
			return null;
		}
		
		ScreenshotReference reference = new ScreenshotReference(screenshot);
		m_screenshotReferences.Add(reference);
		return reference;
	}

	/// <summary>
	/// Starts at the current Unix time and counts up until no listed photo and no file uses the id,
	/// so two shots in the same second get t and t+1.
	/// </summary>
	private int GetNextScreenshotId()
	{
		int screenshotId = TimeUtils.GetCurrentUnixTimestamp();
		while (true)
		{
			string imagePath = GetImageFullPath(screenshotId);
			Screenshot screenshot = m_screenshots.Find(s => s.screenshotId == screenshotId);

			if (screenshot == null && ! File.Exists(imagePath))
			{
				// found unique id
				break;
			}
			else
			{
				// try again with next id
				++screenshotId;
			}
		}
		return screenshotId;
	}

	private IEnumerator ScreenshotCoroutineRenderTexture(CoroutineData coroutineData)
	{
		// snap the transition to the new camera argument before taking screenshot so that the screen fade timing doesn't interfere
		CameraTarget target = null;
		if (coroutineData.mainCameraTargetCallback != null)
		{
			target = coroutineData.mainCameraTargetCallback();
			MainCamera.Instance.SnapToTemporaryTarget(target);
		}
		
		// Waits one frame, then waits for the end of the next frame, so rendering is done before
		// the cameras are drawn into the texture.
		yield return 0;
		yield return new WaitForEndOfFrame();
		
		if (target != null)
		{
			MainCamera.Instance.SnapToTemporaryTarget(target);
		}
		
		// settings
		QualitySettings qualitySettings = HighQualityPhotosEnabled ? highQualitySettings : defaultQualitySettings;
		int captureImageHeight = qualitySettings.imageHight;
		// Keeps the screen shape at the capture height; a 1920x1080 screen at height 1024 gives a
		// width of 1820.
		int aspectWidth = Screen.width * captureImageHeight / Screen.height;
		
		// create render texture
		RenderTexture renderTex = new RenderTexture(aspectWidth, captureImageHeight, 24);

		if (PlatformUtils.IsAntiAliasingSupported())
		{
			renderTex.antiAliasing = qualitySettings.antiAliasing;
		}
		
		// take screenshot
		RenderTexture oldRenderTex = RenderTexture.active;
		RenderTexture.active = renderTex;
		
		// Sky camera first, main camera second, so the scene draws over the sky in the same
		// texture.
		Camera[] cams = new Camera[]{
			Singleton<SkyDome>.Instance.skyCamera,
			MainCamera.Instance.GetComponent<Camera>()};
		foreach(Camera cam in cams) {
			RenderTexture oldTargetTexture = cam.targetTexture;
			cam.targetTexture = renderTex;
			cam.Render();
			cam.targetTexture = oldTargetTexture;
		}
		
		// The saved photo is a centred crop of aspectRatio width to height; with 1.0 and height
		// 1024 it is 1024 by 1024.
		int imageWidth = Mathf.FloorToInt(renderTex.height * aspectRatio);
		int imageHeight = renderTex.height;
		float xOffset = coroutineData.xOffsetPercentage * renderTex.width;
		
		Texture2D image = new Texture2D(imageWidth, imageHeight, TextureFormat.RGB24, false);
		Rect readRect = new Rect(renderTex.width / 2f  - (imageWidth / 2) + xOffset, 0, imageWidth, imageHeight);

		// Keeps the offset crop inside the rendered texture so ReadPixels never reads past its
		// edges.
		readRect.x = Mathf.Clamp(readRect.x, 0, renderTex.width - imageWidth);
		image.ReadPixels(readRect, 0, 0);
		image.Apply();
		
		RenderTexture.active = oldRenderTex;
		
		// end the command after taking screenshot so that the camera target stays at new camera position
		if (coroutineData.mainCameraTargetCallback != null)
		{
			MainCamera.Instance.RevertFromTemporaryTarget();
		}
		
		// generate thumbnail
		Texture2D thumbnail;
		if (coroutineData.useQualityThumbnail)
		{
			thumbnail = (Texture2D) UnityEngine.Object.Instantiate(image);
			TextureScale.Bilinear(thumbnail, thumbnailImageSize, thumbnailImageSize);
		}
		else
		{
			// Fast path: takes every Nth pixel from the corner. With height 1024 and size 256, N
			// is 4, so a 1024-square image is sampled across its full area.
			int thumbnailScaleInv = Mathf.FloorToInt(qualitySettings.imageHight / (float) thumbnailImageSize);
			thumbnail = new Texture2D(thumbnailImageSize, thumbnailImageSize, TextureFormat.RGB24, false);
			for (int y = 0; y < thumbnail.height; ++y)
			{
				for (int x = 0; x < thumbnail.width; ++x)
				{
					thumbnail.SetPixel(x, y, image.GetPixel(x * thumbnailScaleInv, y * thumbnailScaleInv));
				}
			}
			thumbnail.Apply();
		}
		
		// write to file
		int screenshotId = GetNextScreenshotId();
		string imageName = GetImageName(screenshotId);
		
		string thumbnailName = GetThumbnailImageName(screenshotId);
		
		Screenshot screenshot = new Screenshot();
		screenshot.screenshotId = screenshotId;
		screenshot.imageName = imageName;
		screenshot.imageWidth = image.width;
		screenshot.imageHeight = image.height;
		screenshot.thumbnailName = thumbnailName;
		screenshot.thumbnailWidth = thumbnail.width;
		screenshot.thumbnailHeight = thumbnail.height;
		screenshot.mission = Mission.Instance ? Mission.Instance.name : string.Empty;
		screenshot.costume = ItemManager.Instance.GetItemSet("costume").EquippedItem.name;
		screenshot.score = Mission.Instance ? Mission.Instance.Score : 0;
		screenshot.viewCount = 0;
		
		// The new photo gets a reference that already holds both textures, so screens that open it
		// next need no file load.
		m_screenshots.Add(screenshot);
		
		ScreenshotReference reference = new ScreenshotReference(screenshot);
		reference.image = image;
		reference.thumbnail = thumbnail;
		m_screenshotReferences.Add(reference);
		
		byte[] imageBytes = image.EncodeToJPG(qualitySettings.jpgEncodeQuality);
		byte[] thumbnailBytes = thumbnail.EncodeToJPG(qualitySettings.jpgEncodeQuality);
		File.WriteAllBytes(BaseScreenshotPath + imageName, imageBytes);
		File.WriteAllBytes(BaseScreenshotPath + thumbnailName, thumbnailBytes);
		
		SaveMetadata();
		
		UnityEngine.Object.Destroy(renderTex);
		
		m_recentScreenshotId = screenshotId;
		
		// callback to camera
		if (coroutineData.screenshotTakenCallback != null)
		{
			coroutineData.screenshotTakenCallback(screenshotId);
		}
	}
	
	private void LoadMetadata()
	{
		try
		{
			string path = GetMetadataPath();
			if (File.Exists(path))
			{
				m_screenshots.Clear();
				using (CSVReader csvReader = new CSVReader(path, false))
				{
					while (csvReader.NextRow())
					{
						try
						{
							Screenshot screenshot = new Screenshot();
							screenshot.screenshotId = csvReader.ReadInt();
							screenshot.imageName = csvReader.ReadString();
							screenshot.imageWidth = csvReader.ReadInt();
							screenshot.imageHeight = csvReader.ReadInt();
							screenshot.thumbnailName = csvReader.ReadString();
							screenshot.thumbnailWidth = csvReader.ReadInt();
							screenshot.thumbnailHeight = csvReader.ReadInt();
							screenshot.mission = csvReader.ReadString();
							screenshot.costume = csvReader.ReadString();
							screenshot.score = csvReader.ReadInt();
							screenshot.viewCount = csvReader.ReadInt();
							// Rows whose id reads as 0 are skipped; 0 also stands for "no recent
							// photo".
							if (screenshot.screenshotId != 0)
							{
								m_screenshots.Add(screenshot);
								m_recentScreenshotId = Mathf.Max(m_recentScreenshotId, screenshot.screenshotId);
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Rewrites the whole index from the list each time, with a header row naming the eleven
	/// columns in the order LoadMetadata reads them.
	/// </summary>
	private void SaveMetadata()
	{
		try
		{
			string path = GetMetadataPath();
			using (CSVWriter csvWriter = new CSVWriter(path, new string[]{
				"screenshot_id",
				"image_name",
				"image_width",
				"image_height",
				"thumbnail_name",
				"thumbnail_width",
				"thumbnail_height",
				"mission",
				"costume",
				"score",
				"view_count"}))
			{
				foreach (var x in m_screenshots)
				{
					csvWriter.WriteInt(x.screenshotId);
					csvWriter.WriteString(x.imageName);
					csvWriter.WriteInt(x.imageWidth);
					csvWriter.WriteInt(x.imageHeight);
					csvWriter.WriteString(x.thumbnailName);
					csvWriter.WriteInt(x.thumbnailWidth);
					csvWriter.WriteInt(x.thumbnailHeight);
					csvWriter.WriteString(x.mission);
					csvWriter.WriteString(x.costume);
					csvWriter.WriteInt(x.score);
					csvWriter.WriteInt(x.viewCount);
					csvWriter.EndRow();
				}
			}
		}
		catch (Exception)
		{
		}
	}

	private void AssignTexture(Material material, Texture2D texture)
	{
		material.mainTexture = texture;
		
		// determine UV based on aspect ratios
		
		float textureAspectRatio = (float) texture.width / texture.height;
		// Shows a centred slice of the texture matching aspectRatio; a 2:1 texture with
		// aspectRatio 1 gets a scale of 0.5 and an offset of 0.25.
		float uvWidth = this.aspectRatio / textureAspectRatio;
		
		material.mainTextureOffset = new Vector2((1f - uvWidth) * 0.5f, 0f);
		material.mainTextureScale = new Vector2(uvWidth, 1f);
	}

	private void AssignTexture(UITexture uiTexture, Texture2D texture)
	{
		uiTexture.mainTexture = texture;
	}
	
	/// <summary>
	/// Loads a stored JPEG through WWW, then gives the texture to every material and UI texture
	/// registered at the time loading finishes.
	/// </summary>
	private IEnumerator LoadImage(ScreenshotReference reference, bool isThumbnail)
	{
		string path = "file://" + BaseScreenshotPath + (isThumbnail ? reference.screenshot.thumbnailName : reference.screenshot.imageName);
		WWW www = null;
		try
		{
			www = new WWW(path);
		}
		catch (Exception)
		{
		}

		yield return www;

		Texture2D texture = new Texture2D(4, 4);
		www.LoadImageIntoTexture(texture);
		//May need to set the bias depending on screenshot size
		texture.mipMapBias = -1.0f;

		if (isThumbnail)
		{
			reference.thumbnail = texture;
		}
		else
		{
			reference.image = texture;
		}
		
		List<Material> materials = isThumbnail ? reference.thumbnailMaterials : reference.materials;
		foreach (Material material in materials)
		{
			AssignTexture(material, texture);
		}
		
		// assign rendered ui texture
		List<UITexture> uiTextures = isThumbnail ? reference.thumbnailUITextures : reference.uiTextures;
		foreach (UITexture uiTexture in uiTextures)
		{
			AssignTexture(uiTexture, texture);
		}
	}
	
	/// <summary>
	/// Runs every frame: loads thumbnails first, then full images, one file at a time, and destroys
	/// textures that no longer have users.
	/// </summary>
	private IEnumerator Loader()
	{
		while(true)
		{
			// thumbnails
			for (var i = 0; i < m_screenshotReferences.Count; ++i)
			{
				ScreenshotReference reference = m_screenshotReferences[i];
				if (reference.thumbnailMaterials.Count > 0 || reference.thumbnailUITextures.Count > 0)
				{
					if (reference.thumbnail == null)
					{
						yield return StartCoroutine(LoadImage(reference, true));
					}
				}
				else if (reference.thumbnail != null)
				{
					UnityEngine.Object.Destroy(reference.thumbnail);
					reference.thumbnail = null;
				}
			}
			
			// full image
			for (var i = 0; i < m_screenshotReferences.Count; ++i)
			{
				ScreenshotReference reference = m_screenshotReferences[i];
				if (reference.materials.Count > 0 || reference.uiTextures.Count > 0)
				{
					if (reference.image == null)
					{
						yield return StartCoroutine(LoadImage(reference, false));
					}
				}
				else if (reference.image != null)
				{
					UnityEngine.Object.Destroy(reference.image);
					reference.image = null;
				}
			}

			// unreferenced
			for (var i = 0; i < m_screenshotReferences.Count;)
			{
				ScreenshotReference reference = m_screenshotReferences[i];
				if (reference.image == null && reference.thumbnail == null &&
				    reference.materials.Count == 0 && reference.thumbnailMaterials.Count == 0 &&
				    reference.uiTextures.Count == 0 && reference.thumbnailUITextures.Count == 0)
				{
					m_screenshotReferences.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}

			yield return null;
		}
	}
	
	/// <summary>
	/// The index is read before the Loader starts, so CreateReference can find photos from earlier
	/// sessions.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		LoadMetadata();
		StartCoroutine(Loader());
	}
}
