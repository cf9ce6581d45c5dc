using UnityEngine;

/// <summary>
/// Loads a texture by name from Resources into the UITexture on this object (or, on an object
/// without one, into its renderer's material), releasing the one it held before. Loading finishes
/// on a later frame; IsLoaded says when the texture is in place.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class TextureResourceLoader : MonoBehaviour
{
	[Tooltip("Resources folder the texture names are looked up in")]
	public string resourceFolder = "Textures/";

	private UITexture m_uiTexture;
	private Renderer m_renderer;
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
		get
		{
			FindTarget();
			return m_uiTexture ? m_uiTexture.material : m_renderer.material;
		}
	}

	private void FindTarget()
	{
		if (!m_uiTexture && !m_renderer)
		{
			m_uiTexture = GetComponent<UITexture>();
			m_renderer = GetComponent<Renderer>();
		}
	}

	private void SetTexture(Texture texture)
	{
		FindTarget();
		if (m_uiTexture)
		{
			m_uiTexture.mainTexture = texture;
		}
		else
		{
			m_renderer.material.mainTexture = texture;
		}
	}

	private void Release()
	{
		m_request = null;
		m_isLoaded = false;
		SetTexture(null);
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
			SetTexture(m_texture);
			m_isLoaded = true;
		}
	}

	/// <summary>
	/// Only the texture is released; the widget or renderer goes with this object.
	/// </summary>
	private void OnDestroy()
	{
		if (m_texture)
		{
			Resources.UnloadAsset(m_texture);
		}
	}
}
