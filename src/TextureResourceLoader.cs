using UnityEngine;

/// <summary>
/// Loads a texture by name from Resources into the UITexture on this object, releasing the one
/// it held before. Loading finishes on a later frame; IsLoaded says when the texture is in place.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class TextureResourceLoader : MonoBehaviour
{
	[Tooltip("Resources folder the texture names are looked up in")]
	public string resourceFolder = "Textures/";

	private UITexture m_uiTexture;
	private string m_textureName = string.Empty;
	private ResourceRequest m_request;
	private Texture m_texture;
	private bool m_isLoaded;

	/// <summary>
	/// The texture to show; setting a new name starts loading it, and an empty name releases the
	/// texture.
	/// </summary>
	public string TextureName
	{
		set
		{
			value = value ?? string.Empty;
			if (value == m_textureName)
			{
				return;
			}

			Release();
			m_textureName = value;
			if (m_textureName.Length > 0)
			{
				m_request = Resources.LoadAsync<Texture2D>(resourceFolder + m_textureName);
			}
		}
	}

	public bool IsLoaded
	{
		get { return m_isLoaded; }
	}

	/// <summary>
	/// The material the texture is drawn with, for setting shader values such as alpha.
	/// </summary>
	public Material Material
	{
		get { return UITexture.material; }
	}

	private UITexture UITexture
	{
		get
		{
			if (!m_uiTexture)
			{
				m_uiTexture = GetComponent<UITexture>();
			}
			return m_uiTexture;
		}
	}

	private void Release()
	{
		m_request = null;
		m_isLoaded = false;
		UITexture.mainTexture = null;
		if (m_texture)
		{
			Resources.UnloadAsset(m_texture);
			m_texture = null;
		}
	}

	private void Update()
	{
		if (m_request != null && m_request.isDone)
		{
			m_texture = (Texture)m_request.asset;
			m_request = null;
			UITexture.mainTexture = m_texture;
			m_isLoaded = true;
		}
	}

	private void OnDestroy()
	{
		Release();
	}
}
