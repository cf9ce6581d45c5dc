// Stands in for UnityEngine's assets: Resources, Texture/Texture2D (pixels, PNG/JPEG), RenderTexture, Sprite, Material, Shader, Mesh, Font, TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, R8 = 16 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

	/// Art types that come back as blank placeholders when the project does not hold them.
	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] s_imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".bmp" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object registered = Engine.GetResource(path);
			if (registered != null && systemTypeInstance.IsAssignableFrom(registered.GetType())) return registered;
			if (registered is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance)) return ((GameObject)registered).GetComponent(systemTypeInstance);

			string file = FindFile(path);
			string assetName = Path.GetFileName(path);
			if (file != null)
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (Array.IndexOf(s_textExtensions, ext) >= 0 && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				{
					return new TextAsset(File.ReadAllBytes(file)) { name = assetName };
				}
				if (Array.IndexOf(s_imageExtensions, ext) >= 0)
				{
					Texture2D tex = new Texture2D(2, 2);
					tex.name = assetName;
					tex.LoadImage(File.ReadAllBytes(file));
					if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) return tex;
					if (systemTypeInstance == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				}
			}
			// A missing asset gives a blank placeholder here, or null for types Placeholder does
			// not list, unlike Unity, which returns null whenever the asset is not found.
			return Placeholder(systemTypeInstance, assetName);
		}

		internal static Object Placeholder(Type type, string name)
		{
			Object blank = null;
			if (type == typeof(Texture2D) || type == typeof(Texture)) blank = new Texture2D(2, 2);
			else if (type == typeof(Sprite)) blank = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
			else if (type == typeof(AudioClip)) blank = AudioClip.Create(name, 44100, 1, 44100, false);
			else if (type == typeof(Material)) blank = new Material(Shader.Find("Standard"));
			else if (type == typeof(Mesh)) blank = new Mesh();
			else if (type == typeof(Font)) blank = new Font();
			else if (type == typeof(Shader)) blank = Shader.Find(name);
			else if (type == typeof(AnimationClip)) blank = new AnimationClip();
			else if (type == typeof(RuntimeAnimatorController)) blank = new RuntimeAnimatorController();
			else if (type == typeof(PhysicsMaterial2D)) blank = new PhysicsMaterial2D();
			else if (type == typeof(Audio.AudioMixer)) blank = new Audio.AudioMixer();
			if (blank != null) blank.name = name;
			return blank;
		}

		static string FindFile(string path)
		{
			string root = Engine.ResourcesPath;
			if (string.IsNullOrEmpty(root) || path == null) return null;
			string full = Path.Combine(root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			if (File.Exists(full)) return full;
			string fileName = Path.GetFileName(full);
			foreach (string f in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(f) == fileName) return f;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string root = Engine.ResourcesPath;
			if (!string.IsNullOrEmpty(root))
			{
				string dir = Path.Combine(root, path);
				if (Directory.Exists(dir))
				{
					foreach (string f in Directory.GetFiles(dir))
					{
						string rel = Path.Combine(path, Path.GetFileNameWithoutExtension(f));
						Object o = Load(rel, systemTypeInstance);
						if (o != null && systemTypeInstance.IsAssignableFrom(o.GetType())) list.Add(o);
					}
				}
			}
			return list.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The load runs at once and the request is already done when returned, unlike Unity, where
		/// the load completes over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal ResourceRequest(Object asset) { this.asset = asset; isDone = true; }
		public Object asset { get; private set; }
	}

	//---------------------------------------------------------------------
	public class TextAsset : Object
	{
		byte[] m_bytes;
		public TextAsset() { m_bytes = new byte[0]; }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
		public byte[] bytes { get { return m_bytes; } }
		public override string ToString() { return text; }
	}

	//---------------------------------------------------------------------
	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public Vector2 texelSize { get { return new Vector2(1f / Mathf.Max(1, m_width), 1f / Mathf.Max(1, m_height)); } }
		public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
	}

	/// Pixels are stored bottom row first, as Unity does.
	public sealed class Texture2D : Texture
	{
		Color32[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			this.format = format;
			mipmapCount = mipmap ? 1 : 0;
			m_pixels = new Color32[Math.Max(0, width * height)];
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }
		public override int width { get { return m_width; } set { } }
		public override int height { get { return m_height; } set { } }

		/// <summary>
		/// Each access builds a new texture in this stub, unlike Unity, which returns one shared
		/// built-in texture.
		/// </summary>
		public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.Fill(new Color32(255, 255, 255, 255)); return t; } }
		public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.Fill(new Color32(0, 0, 0, 255)); return t; } }

		void Fill(Color32 c) { for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = c; }

		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}
		public Color GetPixelBilinear(float u, float v)
		{
			// Only the single texel under the coordinates is returned, with no blending, unlike
			// Unity, which interpolates between the four nearest texels.
			return GetPixel(Mathf.FloorToInt(u * m_width), Mathf.FloorToInt(v * m_height));
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = color;
		}
		public Color[] GetPixels() { return GetPixels(0, 0, m_width, m_height); }
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					result[j * blockWidth + i] = m_pixels[(y + j) * m_width + x + i];
			return result;
		}
		public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }
		public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_width, m_height, colors); }
		public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					m_pixels[(y + j) * m_width + x + i] = colors[j * blockWidth + i];
		}
		public void SetPixels32(Color32[] colors) { Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
		public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }
		/// <summary>
		/// Apply does nothing here because pixel writes are read back directly; in Unity it uploads
		/// pending changes to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public void Compress(bool highQuality) { }

		public bool Resize(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color32[width * height];
			return true;
		}
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }

		/// Nothing is rendered, so the read area comes back blank.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, Color.black);
		}

		byte[] ToRgbaTopDown()
		{
			byte[] data = new byte[m_width * m_height * 4];
			for (int y = 0; y < m_height; y++)
			{
				int src = (m_height - 1 - y) * m_width;
				for (int x = 0; x < m_width; x++)
				{
					Color32 c = m_pixels[src + x];
					int o = (y * m_width + x) * 4;
					data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a;
				}
			}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(ToRgbaTopDown(), m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(ToRgbaTopDown(), m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
				return ms.ToArray();
			}
		}

		/// Decodes PNG or JPEG data into the texture; false (texture unchanged) when it is not an image.
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length == 0) return false;
			StbImageSharp.ImageResult image;
			try
			{
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (image == null) return false;
			m_width = image.Width;
			m_height = image.Height;
			m_pixels = new Color32[m_width * m_height];
			for (int y = 0; y < m_height; y++)
			{
				int dst = (m_height - 1 - y) * m_width;
				for (int x = 0; x < m_width; x++)
				{
					int o = (y * m_width + x) * 4;
					m_pixels[dst + x] = new Color32(image.Data[o], image.Data[o + 1], image.Data[o + 2], image.Data[o + 3]);
				}
			}
			return true;
		}

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.m_pixels = (Color32[])m_pixels.Clone();
			return copy;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth) { this.format = format; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool useMipMap { get; set; }
		public bool isCreated { get; private set; }
		public static RenderTexture active { get; set; }

		public bool Create() { isCreated = true; return true; }
		public void Release() { isCreated = false; }
		public bool IsCreated() { return isCreated; }
		public void DiscardContents() { }
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	//---------------------------------------------------------------------
	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	//---------------------------------------------------------------------
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();

		public int maximumLOD { get; set; }
		public bool isSupported { get { return true; } }
		public int renderQueue { get { return 2000; } }
		public static int globalMaximumLOD { get; set; }

		/// Any shader name is found (a plain shader of that name).
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_shaders.TryGetValue(name ?? "", out s))
			{
				s = new Shader { name = name ?? "" };
				s_shaders[s.name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_ids.TryGetValue(name, out id)) { id = s_ids.Count + 1; s_ids[name] = id; }
			return id;
		}
		internal static string IdToName(int id)
		{
			foreach (KeyValuePair<string, int> pair in s_ids) if (pair.Value == id) return pair.Key;
			return id.ToString();
		}

		public static void SetGlobalFloat(string name, float value) { s_globals[name] = value; }
		public static void SetGlobalFloat(int nameID, float value) { s_globals[IdToName(nameID)] = value; }
		public static void SetGlobalInt(string name, int value) { s_globals[name] = (float)value; }
		public static void SetGlobalColor(string name, Color value) { s_globals[name] = value; }
		public static void SetGlobalColor(int nameID, Color value) { s_globals[IdToName(nameID)] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { s_globals[name] = value; }
		public static void SetGlobalVector(int nameID, Vector4 value) { s_globals[IdToName(nameID)] = value; }
		public static void SetGlobalTexture(string name, Texture value) { s_globals[name] = value; }
		public static void SetGlobalTexture(int nameID, Texture value) { s_globals[IdToName(nameID)] = value; }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_globals[name] = value; }
		public static float GetGlobalFloat(string name) { object v; return s_globals.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public static Color GetGlobalColor(string name) { object v; return s_globals.TryGetValue(name, out v) && v is Color ? (Color)v : Color.clear; }
		public static Vector4 GetGlobalVector(string name) { object v; return s_globals.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		public static Texture GetGlobalTexture(string name) { object v; return s_globals.TryGetValue(name, out v) ? v as Texture : null; }
		public static void EnableKeyword(string keyword) { s_globals["keyword:" + keyword] = true; }
		public static void DisableKeyword(string keyword) { s_globals.Remove("keyword:" + keyword); }
		public static bool IsKeywordEnabled(string keyword) { return s_globals.ContainsKey("keyword:" + keyword); }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		Dictionary<string, object> m_properties = new Dictionary<string, object>();
		List<string> m_keywords = new List<string>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_properties = new Dictionary<string, object>(source.m_properties);
			m_keywords = new List<string>(source.m_keywords);
			name = source.name;
		}
		public Material(string contents) { shader = Shader.Find("Standard"); }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public int passCount { get { return 1; } }
		public string[] shaderKeywords { get { return m_keywords.ToArray(); } set { m_keywords = new List<string>(value ?? new string[0]); } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		T Get<T>(string name, T fallback) { object v; return m_properties.TryGetValue(name, out v) && v is T ? (T)v : fallback; }

		/// <summary>
		/// Every name counts as present in this stub, unlike Unity, which returns false when the
		/// shader has no such property.
		/// </summary>
		public bool HasProperty(string name) { return true; }
		public bool HasProperty(int nameID) { return true; }
		public void SetFloat(string name, float value) { m_properties[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IdToName(nameID), value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int nameID) { return GetFloat(Shader.IdToName(nameID)); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { m_properties[name] = value; }
		public void SetColor(int nameID, Color value) { SetColor(Shader.IdToName(nameID), value); }
		public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
		public Color GetColor(int nameID) { return GetColor(Shader.IdToName(nameID)); }
		public void SetVector(string name, Vector4 value) { m_properties[name] = value; }
		public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IdToName(nameID), value); }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public Vector4 GetVector(int nameID) { return GetVector(Shader.IdToName(nameID)); }
		public void SetTexture(string name, Texture value) { m_properties[name] = value; }
		public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IdToName(nameID), value); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public Texture GetTexture(int nameID) { return GetTexture(Shader.IdToName(nameID)); }
		public void SetMatrix(string name, Matrix4x4 value) { m_properties[name] = value; }
		public Matrix4x4 GetMatrix(string name) { return Get(name, Matrix4x4.identity); }
		public void SetTextureOffset(string name, Vector2 value) { m_properties[name + "_ST_offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { m_properties[name + "_ST_scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
		public void EnableKeyword(string keyword) { if (!m_keywords.Contains(keyword)) m_keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_keywords.Contains(keyword); }
		public void CopyPropertiesFromMaterial(Material mat) { m_properties = new Dictionary<string, object>(mat.m_properties); m_keywords = new List<string>(mat.m_keywords); }
		public bool SetPass(int pass) { return true; }
	}

	//---------------------------------------------------------------------
	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public int vertexCount { get { return vertices.Length; } }
		public int subMeshCount { get; set; } = 1;
		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>
		/// Normals become zero vectors here, unlike Unity, which computes them from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
		public void MarkDynamic() { }
		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
		public void SetTriangles(int[] tris, int submesh) { triangles = tris; }
		public void SetTriangles(List<int> tris, int submesh) { triangles = tris.ToArray(); }
		public int[] GetTriangles(int submesh) { return triangles; }
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
		public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		public int fontSize { get { return 16; } }
		public bool dynamic { get { return true; } }
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
		public bool HasCharacter(char c) { return true; }
		public static event Action<Font> textureRebuilt;
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
}
