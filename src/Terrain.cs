using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The slope. Lays the chunks of the location's chunk set end to start ahead of the camera and
/// despawns them once they fall behind it. Heights outside the laid chunks are extrapolated along
/// the slope at the nearest end.
/// </summary>
public class Terrain : Singleton<Terrain>
{
	/// <summary>
	/// One surface crossing a given x: its height and its upward normal.
	/// </summary>
	public struct Surface
	{
		public float height;
		public Vector2 normal;
	}

	[Header("Generation")]
	[Tooltip("Chunks are laid until the terrain reaches this far ahead of the camera")]
	public float generateAheadDistance = 400.0f;
	[Tooltip("Chunks ending this far behind the camera are despawned")]
	public float cullBehindDistance = 400.0f;
	public int maxChunksPerUpdate = 4;

	[Header("Smoothing")]
	[Tooltip("Width over which GetSmoothedHeight averages the ground")]
	public float smoothingWidth = 30.0f;
	public int smoothingSamples = 7;

	//--------------------------------------------------------------------------------------------
	// Public
	//--------------------------------------------------------------------------------------------

	/// <summary>
	/// Ground height at x, continued in a straight line along the slope of the first or last chunk
	/// beyond the laid terrain. Zero while no chunk is laid.
	/// </summary>
	public float GetExtrapolatedHeight(float x)
	{
		if (m_chunks.Count == 0)
		{
			return 0.0f;
		}

		PlacedChunk first = m_chunks[0];
		PlacedChunk last = m_chunks[m_chunks.Count - 1];

		if (x < first.startX)
		{
			float startHeight = GetSplineHeight(first.ground, first.startX);
			float slope = GetSplineSlope(first.ground, first.startX, first.endX, first.startX);
			return startHeight + slope * (x - first.startX);
		}

		if (x > last.endX)
		{
			float endHeight = GetSplineHeight(last.ground, last.endX);
			float slope = GetSplineSlope(last.ground, last.startX, last.endX, last.endX);
			return endHeight + slope * (x - last.endX);
		}

		PlacedChunk chunk = FindChunk(x);
		return GetSplineHeight(chunk.ground, x);
	}

	/// <summary>
	/// Mean of the extrapolated height over smoothingWidth centred on x, so bumps shorter than the
	/// width hardly show.
	/// </summary>
	public float GetSmoothedHeight(float x)
	{
		if (smoothingSamples <= 1)
		{
			return GetExtrapolatedHeight(x);
		}

		float sum = 0.0f;
		float step = smoothingWidth / (smoothingSamples - 1);
		float sampleX = x - smoothingWidth * 0.5f;

		for (int i = 0; i < smoothingSamples; ++i)
		{
			sum += GetExtrapolatedHeight(sampleX);
			sampleX += step;
		}

		return sum / smoothingSamples;
	}

	/// <summary>
	/// True where a laid chunk covers x.
	/// </summary>
	public bool IsPositionInBounds(float x)
	{
		return m_chunks.Count > 0 && x >= m_chunks[0].startX && x <= m_chunks[m_chunks.Count - 1].endX;
	}

	/// <summary>
	/// First position at or after x where a span of the given width lies on no chunk of the
	/// blacklisted categories. blacklistAffected is set once the blacklist has been checked
	/// against the laid chunks. When the blacklisted chunks run to the end of the laid terrain
	/// there is no known position past them, and x itself is returned.
	/// </summary>
	public float GetNextPosWithoutChunkCategories(float x, float width, List<string> blacklist, ref bool blacklistAffected)
	{
		if (blacklist.Count == 0)
		{
			return x;
		}

		blacklistAffected = true;

		float pos = x;

		for (int i = 0; i < m_chunks.Count; ++i)
		{
			PlacedChunk chunk = m_chunks[i];

			if (chunk.endX <= pos)
			{
				continue;
			}

			if (chunk.startX >= pos + width)
			{
				break;
			}

			if (blacklist.Contains(chunk.category))
			{
				if (i == m_chunks.Count - 1)
				{
					// Nothing is laid past this chunk yet
					return x;
				}

				pos = chunk.endX;
			}
		}

		return pos;
	}

	public void AddModifier(Modifier_TerrainChunk modifier)
	{
		m_modifiers.Add(modifier);
		RebuildQueue();
	}

	public void RemoveModifier(Modifier_TerrainChunk modifier)
	{
		m_modifiers.Remove(modifier);
		RebuildQueue();
	}

	/// <summary>
	/// Every surface of the laid chunks crossing x, lowest first; the first is the ground.
	/// </summary>
	public void GetSurfaces(float x, List<Surface> surfaces)
	{
		surfaces.Clear();

		PlacedChunk chunk = FindChunk(x);

		if (chunk == null)
		{
			return;
		}

		surfaces.Add(MakeSurface(chunk.ground, chunk.startX, chunk.endX, x));

		foreach (Spline roof in chunk.roofs)
		{
			float startX, endX;
			GetSplineExtent(roof, out startX, out endX);

			if (x >= startX && x <= endX)
			{
				surfaces.Add(MakeSurface(roof, startX, endX, x));
			}
		}

		surfaces.Sort((a, b) => a.height.CompareTo(b.height));
	}

	//--------------------------------------------------------------------------------------------
	// Private
	//--------------------------------------------------------------------------------------------

	private class PlacedChunk
	{
		public string category;
		public Spline ground;
		public Spline[] roofs;
		public float startX;
		public float endX;
	}

	private const float SlopeSampleDistance = 0.5f;

	private Transform m_container;
	private TerrainChunkSet m_chunkSet;
	private List<PlacedChunk> m_chunks = new List<PlacedChunk>();
	private List<TerrainChunkSet.Chunk> m_queue = new List<TerrainChunkSet.Chunk>();
	private List<Modifier_TerrainChunk> m_modifiers = new List<Modifier_TerrainChunk>();

	private PlacedChunk FindChunk(float x)
	{
		foreach (PlacedChunk chunk in m_chunks)
		{
			if (x >= chunk.startX && x <= chunk.endX)
			{
				return chunk;
			}
		}

		return null;
	}

	private static void GetSplineExtent(Spline spline, out float startX, out float endX)
	{
		Spline.Node[] nodes = spline.Nodes;
		startX = spline.transform.TransformPoint(nodes[0].pos).x;
		endX = spline.transform.TransformPoint(nodes[nodes.Length - 1].pos).x;
	}

	private static float GetSplineHeight(Spline spline, float x)
	{
		float localX = spline.transform.InverseTransformPoint(new Vector3(x, 0.0f, 0.0f)).x;
		return spline.GetWorldPos(localX).y;
	}

	/// <summary>
	/// Slope at x, sampled inside [startX, endX] so the flat clamp past the end nodes is never
	/// read.
	/// </summary>
	private static float GetSplineSlope(Spline spline, float startX, float endX, float x)
	{
		float x0 = Mathf.Max(startX, x - SlopeSampleDistance);
		float x1 = Mathf.Min(endX, x + SlopeSampleDistance);

		if (x1 <= x0)
		{
			return 0.0f;
		}

		return (GetSplineHeight(spline, x1) - GetSplineHeight(spline, x0)) / (x1 - x0);
	}

	private static Surface MakeSurface(Spline spline, float startX, float endX, float x)
	{
		Surface surface;
		surface.height = GetSplineHeight(spline, x);
		float slope = GetSplineSlope(spline, startX, endX, x);
		surface.normal = new Vector2(-slope, 1.0f).normalized;
		return surface;
	}

	private float GetMissionDistance(float x)
	{
		if (!Mission.Instance)
		{
			return x;
		}

		return x - Mission.Instance.StartPos.x - Location.Instance.AccumulatedOriginOffset.x;
	}

	private float GetOccurancesMultiplier(string category)
	{
		float multiplier = 1.0f;

		foreach (Modifier_TerrainChunk modifier in m_modifiers)
		{
			if (System.Array.IndexOf(modifier.chunkCategories, category) >= 0)
			{
				multiplier *= modifier.occurancesMultiplier;
			}
		}

		return multiplier;
	}

	private bool IgnoresRequiredDistance(string category)
	{
		foreach (Modifier_TerrainChunk modifier in m_modifiers)
		{
			if (modifier.ignoreRequiredDistance && System.Array.IndexOf(modifier.chunkCategories, category) >= 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Refills the queue with each chunk repeated by its occurances times the modifiers'
	/// multiplier (rounded), then shuffles it.
	/// </summary>
	private void RebuildQueue()
	{
		m_queue.Clear();

		if (!m_chunkSet || m_chunkSet.chunks == null)
		{
			return;
		}

		foreach (TerrainChunkSet.Chunk chunk in m_chunkSet.chunks)
		{
			int count = Mathf.RoundToInt(chunk.occurances * GetOccurancesMultiplier(chunk.category));

			for (int i = 0; i < count; ++i)
			{
				m_queue.Add(chunk);
			}
		}

		ListUtils.Shuffle(m_queue);
	}

	/// <summary>
	/// Takes the first queued chunk allowed at the given mission distance. When none is, the
	/// chunk with the lowest required distance is used, so the terrain never stops.
	/// </summary>
	private TerrainChunkSet.Chunk TakeNextChunk(float distance)
	{
		if (m_queue.Count == 0)
		{
			RebuildQueue();
		}

		for (int i = 0; i < m_queue.Count; ++i)
		{
			TerrainChunkSet.Chunk chunk = m_queue[i];

			if (distance >= chunk.requiredDistance || IgnoresRequiredDistance(chunk.category))
			{
				m_queue.RemoveAt(i);
				return chunk;
			}
		}

		TerrainChunkSet.Chunk nearest = null;

		foreach (TerrainChunkSet.Chunk chunk in m_chunkSet.chunks)
		{
			if (chunk.prefab && (nearest == null || chunk.requiredDistance < nearest.requiredDistance))
			{
				nearest = chunk;
			}
		}

		return nearest;
	}

	/// <summary>
	/// Spawns the chunk so that the first node of its ground lies on the given point.
	/// </summary>
	private void PlaceChunk(Spline prefab, string category, Vector3 startPoint)
	{
		Vector3 firstNode = prefab.Nodes[0].pos;
		Vector3 position = startPoint - Vector3.Scale(firstNode, prefab.transform.localScale);
		position.z = prefab.transform.position.z;

		GameObject instance = Pool.Spawn(prefab.gameObject, position, Quaternion.identity);
		instance.transform.parent = m_container;

		AddPlacedChunk(instance.GetComponent<Spline>(), category);
	}

	private void AddPlacedChunk(Spline ground, string category)
	{
		PlacedChunk chunk = new PlacedChunk();
		chunk.category = category;
		chunk.ground = ground;

		List<Spline> roofs = new List<Spline>(ground.GetComponentsInChildren<Spline>());
		roofs.Remove(ground);
		chunk.roofs = roofs.ToArray();

		GetSplineExtent(ground, out chunk.startX, out chunk.endX);
		m_chunks.Add(chunk);
	}

	private void UpdateChunks()
	{
		if (!m_chunkSet || m_chunks.Count == 0)
		{
			return;
		}

		float cameraX = MainCamera.Instance ? MainCamera.Instance.transform.position.x : 0.0f;

		// Cull behind, always keeping the last chunk to join the next one to
		while (m_chunks.Count > 1 && m_chunks[0].endX < cameraX - cullBehindDistance)
		{
			Pool.Despawn(m_chunks[0].ground.gameObject);
			m_chunks.RemoveAt(0);
		}

		// Lay ahead
		for (int i = 0; i < maxChunksPerUpdate; ++i)
		{
			PlacedChunk last = m_chunks[m_chunks.Count - 1];

			if (last.endX >= cameraX + generateAheadDistance)
			{
				break;
			}

			TerrainChunkSet.Chunk next = TakeNextChunk(GetMissionDistance(last.endX));

			if (next == null || !next.prefab)
			{
				break;
			}

			Spline.Node[] nodes = last.ground.Nodes;
			Vector3 endPoint = last.ground.transform.TransformPoint(nodes[nodes.Length - 1].pos);
			PlaceChunk(next.prefab, next.category, endPoint);
		}
	}

	private void Clear()
	{
		foreach (PlacedChunk chunk in m_chunks)
		{
			if (chunk.ground)
			{
				Pool.Despawn(chunk.ground.gameObject);
			}
		}

		m_chunks.Clear();
		m_queue.Clear();
		m_chunkSet = null;
	}

	private void OnLocationLoaded()
	{
		Clear();

		m_chunkSet = Location.Instance.spawnSettings.initialChunkSet;

		if (!m_chunkSet || m_chunkSet.startChunk == null || !m_chunkSet.startChunk.prefab)
		{
			return;
		}

		RebuildQueue();

		// The start chunk keeps its own placement, so the location's origin is on its ground
		Spline startPrefab = m_chunkSet.startChunk.prefab;
		GameObject start = Pool.Spawn(startPrefab.gameObject, startPrefab.transform.position, startPrefab.transform.rotation);
		start.transform.parent = m_container;
		AddPlacedChunk(start.GetComponent<Spline>(), m_chunkSet.startChunk.category);

		// Heights ahead are asked for before the first update
		UpdateChunks();
	}

	private void OnLocationUnloaded()
	{
		Clear();
	}

	private void OnLocationOriginChanged(Vector3 offset)
	{
		TransformUtils.MoveChildren(m_container, offset);

		foreach (PlacedChunk chunk in m_chunks)
		{
			chunk.startX += offset.x;
			chunk.endX += offset.x;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		GameObject container = new GameObject("Terrain");
		container.transform.parent = transform;
		m_container = container.transform;

		Location.Loaded += OnLocationLoaded;
		Location.Unloaded += OnLocationUnloaded;
		Location.OriginChanged += OnLocationOriginChanged;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Location.Loaded -= OnLocationLoaded;
		Location.Unloaded -= OnLocationUnloaded;
		Location.OriginChanged -= OnLocationOriginChanged;
	}

	private void Update()
	{
		UpdateChunks();
	}
}
