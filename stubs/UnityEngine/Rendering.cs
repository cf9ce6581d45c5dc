// Stands in for UnityEngine's rendering classes (Camera, Renderer family, Light, Gizmos, GL, Graphics): they hold the values set and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_cameras = new List<Camera>();

		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public bool orthographic;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public DepthTextureMode depthTextureMode;
		public bool useOcclusionCulling = true;
		public bool allowHDR;
		public bool allowMSAA = true;
		public int eventMask = -1;
		public float aspectOverride;

		public Camera() { s_cameras.Add(this); }

		internal static void ResetState() { s_cameras.Clear(); }

		/// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				s_cameras.RemoveAll(c => c.m_destroyed);
				foreach (Camera c in s_cameras)
				{
					if (c.gameObject != null && c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera") && !c.gameObject.IsAsset) return c;
				}
				return null;
			}
		}
		/// <summary>
		/// Gives Camera.main in this stub, unlike Unity, where Camera.current is the camera being
		/// rendered right now and null outside rendering.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				s_cameras.RemoveAll(c => c.m_destroyed);
				return s_cameras.FindAll(c => c.gameObject != null && c.isActiveAndEnabled && !c.gameObject.IsAsset).ToArray();
			}
		}
		public static int allCamerasCount { get { return allCameras.Length; } }

		public float aspect { get { return aspectOverride > 0f ? aspectOverride : pixelWidth / (float)Mathf.Max(1, pixelHeight); } set { aspectOverride = value; } }
		public void ResetAspect() { aspectOverride = 0f; }
		public Rect pixelRect
		{
			get { float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height; return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h); }
			set { float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height; rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		[NonSerialized] Matrix4x4? m_projection;
		[NonSerialized] Matrix4x4? m_worldToCamera;

		public Matrix4x4 worldToCameraMatrix
		{
			get { return m_worldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
			set { m_worldToCamera = value; }
		}
		public void ResetWorldToCameraMatrix() { m_worldToCamera = null; }

		/// Computed from the settings unless the game set its own (kept until ResetProjectionMatrix).
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_projection.HasValue) return m_projection.Value;
				if (orthographic) return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_projection = value; }
		}
		public void ResetProjectionMatrix() { m_projection = null; }
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w != 0f ? clip.w : 1f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		/// z is the distance in front of the camera; solved through the projection, so off-centre projections work.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 p = projectionMatrix;
			float vz = -position.z;
			float ndcX = position.x * 2f - 1f, ndcY = position.y * 2f - 1f;
			float w = p.m32 * vz + p.m33;
			float bx = ndcX * w - p.m02 * vz - p.m03, by = ndcY * w - p.m12 * vz - p.m13;
			float det = p.m00 * p.m11 - p.m01 * p.m10;
			Vector3 view = det != 0f ? new Vector3((bx * p.m11 - by * p.m01) / det, (by * p.m00 - bx * p.m10) / det, vz) : new Vector3(0f, 0f, vz);
			return cameraToWorldMatrix.MultiplyPoint3x4(view);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 ScreenToViewportPoint(Vector3 position) { Rect r = pixelRect; return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z); }
		public Vector3 ViewportToScreenPoint(Vector3 position) { Rect r = pixelRect; return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z); }
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}
		public Ray ViewportPointToRay(Vector3 position) { return ScreenPointToRay(ViewportToScreenPoint(position)); }

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which renders the camera into its target at
		/// once.
		/// </summary>
		public void Render() { }
		public void RenderWithShader(Shader shader, string replacementTag) { }
		/// <summary>
		/// Ignores its arguments in this stub, unlike Unity, which renders the camera with the
		/// replacement shader from then on.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void ResetReplacementShader() { }
		/// <summary>
		/// Copies only these settings and the position and rotation, unlike Unity, which copies
		/// every camera setting.
		/// </summary>
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView; orthographicSize = other.orthographicSize; orthographic = other.orthographic;
			nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; cullingMask = other.cullingMask;
			clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; targetTexture = other.targetTexture; rect = other.rect;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
		}
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
	}

	//---------------------------------------------------------------------
	public abstract class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] m_materials = new Material[0];
		public int sortingOrder;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
		public ShadowCastingMode shadowCastingMode;
		public bool receiveShadows = true;
		public int lightmapIndex = -1;
		public Vector4 lightmapScaleOffset;
		[NonSerialized] bool m_instanced;

		/// <summary>
		/// Here this reads only the enabled and active flags, unlike Unity, where it is true only
		/// while some camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

		/// Renderers report the transform's position with a unit size.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])(value ?? new Material[0]).Clone(); } }

		/// First access gives the renderer its own copies, as Unity does.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])m_materials.Clone(); }
			set { m_materials = (Material[])(value ?? new Material[0]).Clone(); m_instanced = true; }
		}

		void Instance()
		{
			if (m_instanced) return;
			m_instanced = true;
			for (int i = 0; i < m_materials.Length; i++)
			{
				if (m_materials[i] != null)
				{
					Material copy = new Material(m_materials[i]);
					copy.name = m_materials[i].name + " (Instance)";
					m_materials[i] = copy;
				}
			}
		}

		/// <summary>
		/// The block is ignored in this stub, unlike Unity, which applies its values to this
		/// renderer when drawing.
		/// </summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties) { }
		/// <summary>
		/// This stub leaves dest unchanged, unlike Unity, which fills it with the renderer's
		/// current block values.
		/// </summary>
		public void GetPropertyBlock(MaterialPropertyBlock dest) { }
	}

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		public void SetFloat(string name, float value) { m_values[name] = value; }
		public void SetColor(string name, Color value) { m_values[name] = value; }
		public void SetVector(string name, Vector4 value) { m_values[name] = value; }
		public void SetTexture(string name, Texture value) { m_values[name] = value; }
		public float GetFloat(string name) { object v; return m_values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void Clear() { m_values.Clear(); }
	}

	public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
		public SpriteDrawMode drawMode;
		public Vector2 size = Vector2.one;
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] bool m_instanced;
		public Mesh mesh
		{
			get
			{
				if (!m_instanced && sharedMesh != null) { sharedMesh = (Mesh)sharedMesh.CloneAsset(); m_instanced = true; }
				if (sharedMesh == null) { sharedMesh = new Mesh(); m_instanced = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; m_instanced = true; }
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform rootBone;
		public Transform[] bones = new Transform[0];
		public bool updateWhenOffscreen;
		public Bounds localBounds;
	}

	public sealed class LineRenderer : Renderer
	{
		public int positionCount;
		public float startWidth = 1f;
		public float endWidth = 1f;
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public bool useWorldSpace = true;
		Vector3[] m_positions = new Vector3[0];
		public void SetPosition(int index, Vector3 position)
		{
			if (m_positions.Length < positionCount) Array.Resize(ref m_positions, positionCount);
			m_positions[index] = position;
		}
		public Vector3 GetPosition(int index) { return index < m_positions.Length ? m_positions[index] : Vector3.zero; }
		public void SetPositions(Vector3[] positions) { m_positions = (Vector3[])positions.Clone(); positionCount = positions.Length; }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth = 1f;
		public bool autodestruct;
		public void Clear() { }
	}

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public int cullingMask = -1;
	}

	public sealed class Skybox : Behaviour
	{
		public Material material;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static Material skybox { get; set; }
	}

	//---------------------------------------------------------------------
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawGUITexture(Rect screenRect, Texture texture) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation) { }
	}

	public static class GL
	{
		public const int TRIANGLES = 4;
		public const int QUADS = 7;
		public const int LINES = 1;
		public static bool invertCulling { get; set; }
		public static bool sRGBWrite { get; set; }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void TexCoord2(float x, float y) { }
		public static void Color(Color c) { }
		public static void Flush() { }
		public static void IssuePluginEvent(int eventID) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void Blit(Texture source, Material mat) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
	}

	//---------------------------------------------------------------------
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

		public Color Evaluate(float time)
		{
			Color c = EvaluateKeys(colorKeys, time, Color.white, k => k.time, k => k.color, Color.Lerp);
			c.a = EvaluateKeys(alphaKeys, time, 1f, k => k.time, k => k.alpha, Mathf.Lerp);
			return c;
		}

		/// The keys' value at time, linear between keys; the first key's before it, the last key's
		/// after it, and none without keys.
		static T EvaluateKeys<TKey, T>(TKey[] keys, float time, T none, Func<TKey, float> timeOf, Func<TKey, T> valueOf, Func<T, T, float, T> lerp)
		{
			T value = none;
			if (keys.Length > 0)
			{
				value = valueOf(keys[0]);
				for (int i = 0; i < keys.Length; i++)
				{
					if (time <= timeOf(keys[i]))
					{
						if (i == 0) { value = valueOf(keys[0]); break; }
						TKey a = keys[i - 1], b = keys[i];
						value = lerp(valueOf(a), valueOf(b), Mathf.InverseLerp(timeOf(a), timeOf(b), time));
						break;
					}
					value = valueOf(keys[i]);
				}
			}
			return value;
		}
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}
