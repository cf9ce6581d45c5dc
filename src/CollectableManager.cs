using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the mission's collectable chains. Chains with a launch distance are laid along the
/// player's flight path when the player leaves the ground; the others are laid over the ground
/// ahead of the player. Each chain keeps to its own separation, and no chain starts within the
/// clear distance of the last one or inside a clear region.
/// </summary>
public class CollectableManager : Singleton<CollectableManager>
{
	/// <summary>
	/// Where one node of a chain goes.
	/// </summary>
	public struct PositionNode
	{
		public Vector3 position;
		public Vector3 normal;
		public float heightAboveGround;
	}

	[Header("Spawning")]
	[Tooltip("Distance ahead of the player at which ground chains are laid")]
	public float spawnAheadDistance = 150.0f;
	[Tooltip("Chains ending this far behind the camera are despawned")]
	public float despawnBehindDistance = 50.0f;
	[Tooltip("How far a ground chain that does not fit is moved on before it is tried again")]
	public float retryDistance = 10.0f;

	//--------------------------------------------------------------------------------------------
	// Public
	//--------------------------------------------------------------------------------------------

	/// <summary>
	/// Spawns the chain at the nodes given, whatever the separations and regions.
	/// </summary>
	public void ManualSpawnChain(CollectableChain prefab, PositionNode[] positionNodes)
	{
		SpawnChain(prefab, positionNodes);
	}

	/// <summary>
	/// Multiplies the separation of the prefab the chain was spawned from, from its next spawn
	/// on.
	/// </summary>
	public void MultiplySeparation(CollectableChain chain, float multiplier)
	{
		foreach (SpawnedChain spawnedChain in m_spawnedChains)
		{
			if (spawnedChain.instance == chain)
			{
				ChainState state = FindState(spawnedChain.prefab);

				if (state != null)
				{
					state.separationMultiplier *= multiplier;
				}

				return;
			}
		}
	}

	public void AddClearRegion(CollectableClearRegion region)
	{
		m_clearRegions.Add(region);
	}

	public void RemoveClearRegion(CollectableClearRegion region)
	{
		m_clearRegions.Remove(region);
	}

	/// <summary>
	/// Despawns every chain and forgets the chain prefabs.
	/// </summary>
	public void Clear()
	{
		DespawnAllChains();
		m_states.Clear();
	}

	public void AddChainPrefabs(List<CollectableChain> prefabs)
	{
		foreach (CollectableChain prefab in prefabs)
		{
			if (prefab && FindState(prefab) == null)
			{
				ChainState state = new ChainState();
				state.prefab = prefab;
				m_states.Add(state);
			}
		}
	}

	//--------------------------------------------------------------------------------------------
	// Private
	//--------------------------------------------------------------------------------------------

	private class ChainState
	{
		public CollectableChain prefab;
		public float separationMultiplier = 1.0f;
		/// <summary>World x from which the next chain may start; unset until the first update.</summary>
		public float nextSpawnX = float.MinValue;

		public bool IsLaunchChain
		{
			get { return prefab.spawnSettings.maxDistanceAfterLaunch > 0.0f; }
		}
	}

	private class SpawnedChain
	{
		public CollectableChain prefab;
		public CollectableChain instance;
		public float endX;
	}

	private Transform m_container;
	private List<ChainState> m_states = new List<ChainState>();
	private List<SpawnedChain> m_spawnedChains = new List<SpawnedChain>();
	private List<CollectableClearRegion> m_clearRegions = new List<CollectableClearRegion>();
	private List<ChainState> m_candidates = new List<ChainState>();
	private float m_nextFreeX = float.MinValue;
	private float m_minSpawnX = float.MinValue;

	private ChainState FindState(CollectableChain prefab)
	{
		foreach (ChainState state in m_states)
		{
			if (state.prefab == prefab)
			{
				return state;
			}
		}

		return null;
	}

	private int GetActiveCount(CollectableChain prefab)
	{
		int count = 0;

		foreach (SpawnedChain spawnedChain in m_spawnedChains)
		{
			if (spawnedChain.prefab == prefab)
			{
				count++;
			}
		}

		return count;
	}

	private bool IsBelowMaxCount(ChainState state)
	{
		int maxCount = state.prefab.spawnSettings.maxCount;
		return maxCount <= 0 || GetActiveCount(state.prefab) < maxCount;
	}

	private float RollSeparation(ChainState state)
	{
		CollectableChain.SpawnSettings settings = state.prefab.spawnSettings;
		return Random.Range(settings.minSeparation, settings.maxSeparation) * state.separationMultiplier;
	}

	/// <summary>
	/// The clear region holding the point, or null; its right edge is outside, where a chain may
	/// start again.
	/// </summary>
	private CollectableClearRegion FindClearRegion(Vector3 position)
	{
		foreach (CollectableClearRegion region in m_clearRegions)
		{
			Bounds bounds = region.WorldBounds;

			if (position.x >= bounds.min.x && position.x < bounds.max.x && position.y >= bounds.min.y && position.y <= bounds.max.y)
			{
				return region;
			}
		}

		return null;
	}

	/// <summary>
	/// Lowers the node under any cave ceiling by the chain's height plus minDistanceToCeiling.
	/// False when that takes it nearer the ground than minHeightAboveGround.
	/// </summary>
	private bool FitUnderCeiling(CollectableChain prefab, ref PositionNode node, float groundHeight)
	{
		float ceilingHeight;

		if (Singleton<PhysicsManager>.Instance.GetCeilingHeight(node.position, out ceilingHeight))
		{
			float maxHeight = ceilingHeight - prefab.spawnSettings.minDistanceToCeiling - prefab.height;

			if (node.position.y > maxHeight)
			{
				node.position.y = maxHeight;
				node.heightAboveGround = node.position.y - groundHeight;
			}
		}

		return node.heightAboveGround >= prefab.spawnSettings.minHeightAboveGround;
	}

	private CollectableChain SpawnChain(CollectableChain prefab, PositionNode[] positionNodes)
	{
		CollectableChain chain = Pool.Spawn(prefab, positionNodes[0].position, Quaternion.identity);
		chain.transform.parent = m_container;
		chain.SpawnChain(positionNodes);

		SpawnedChain spawnedChain = new SpawnedChain();
		spawnedChain.prefab = prefab;
		spawnedChain.instance = chain;
		spawnedChain.endX = positionNodes[positionNodes.Length - 1].position.x;
		m_spawnedChains.Add(spawnedChain);

		return chain;
	}

	/// <summary>
	/// After a spawn the next chain of the prefab waits for its separation, and every chain for
	/// the prefab's clear distance.
	/// </summary>
	private void OnChainSpawned(ChainState state, PositionNode[] positionNodes)
	{
		float endX = positionNodes[positionNodes.Length - 1].position.x;
		state.nextSpawnX = endX + RollSeparation(state);
		m_nextFreeX = Mathf.Max(m_nextFreeX, endX + state.prefab.spawnSettings.minClearDistanceAfterSpawn);
	}

	//--------------------------------------------------------------------------------------------
	// Ground chains
	//--------------------------------------------------------------------------------------------

	/// <summary>
	/// Nodes run along the ground from x, spaced by the chain's radius, all at one height above
	/// the ground rolled between the minimum and the maximum initial height. Returns the x to
	/// retry from when the chain does not fit, else float.MinValue.
	/// </summary>
	private float TrySpawnGroundChain(ChainState state, float x)
	{
		CollectableChain prefab = state.prefab;
		CollectableChain.SpawnSettings settings = prefab.spawnSettings;
		PositionNode[] positionNodes = new PositionNode[prefab.NodeCount];
		float heightAboveGround = Random.Range(settings.minHeightAboveGround, Mathf.Max(settings.minHeightAboveGround, settings.maxInitialHeightAboveGround));

		for (int i = 0; i < positionNodes.Length; ++i)
		{
			float nodeX = x + i * prefab.radius;
			float groundHeight = 0.0f;
			Vector2 normal = Vector2.up;
			Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(nodeX, ref groundHeight, ref normal);

			positionNodes[i].position = new Vector3(nodeX, groundHeight + heightAboveGround, 0.0f);
			positionNodes[i].normal = normal;
			positionNodes[i].heightAboveGround = heightAboveGround;

			CollectableClearRegion region = FindClearRegion(positionNodes[i].position);

			if (region)
			{
				return region.WorldBounds.max.x;
			}

			if (!FitUnderCeiling(prefab, ref positionNodes[i], groundHeight))
			{
				return nodeX + retryDistance;
			}
		}

		SpawnChain(prefab, positionNodes);
		OnChainSpawned(state, positionNodes);
		return float.MinValue;
	}

	/// <summary>
	/// Lays one ground chain per update, picked at random among those whose separation has run
	/// out at the cursor.
	/// </summary>
	private void UpdateGroundChains(float cursorX)
	{
		if (m_nextFreeX > cursorX)
		{
			return;
		}

		m_candidates.Clear();

		foreach (ChainState state in m_states)
		{
			if (!state.IsLaunchChain && state.nextSpawnX <= cursorX && IsBelowMaxCount(state))
			{
				m_candidates.Add(state);
			}
		}

		if (m_candidates.Count == 0)
		{
			return;
		}

		ChainState chosen = m_candidates[Random.Range(0, m_candidates.Count)];
		float x = Mathf.Max(chosen.nextSpawnX, Mathf.Max(m_nextFreeX, m_minSpawnX));
		float retryX = TrySpawnGroundChain(chosen, x);

		if (retryX != float.MinValue)
		{
			chosen.nextSpawnX = Mathf.Max(retryX, x + retryDistance);
		}
	}

	//--------------------------------------------------------------------------------------------
	// Launch chains
	//--------------------------------------------------------------------------------------------

	/// <summary>
	/// Nodes follow the flight the player would take from here under gravity alone, starting at a
	/// distance rolled between the minimum and maximum distance after launch and spaced by the
	/// chain's radius. Each node faces away from the path's curve.
	/// </summary>
	private bool TrySpawnLaunchChain(ChainState state, Vector3 launchPosition, Vector2 velocity)
	{
		CollectableChain prefab = state.prefab;
		CollectableChain.SpawnSettings settings = prefab.spawnSettings;
		PositionNode[] positionNodes = new PositionNode[prefab.NodeCount];
		float gravity = Physics2D.gravity.y;
		float distance = Random.Range(settings.minDistanceAfterLaunch, settings.maxDistanceAfterLaunch);

		for (int i = 0; i < positionNodes.Length; ++i)
		{
			float deltaX = distance + i * prefab.radius;
			float time = deltaX / velocity.x;
			Vector3 position = launchPosition + new Vector3(deltaX, velocity.y * time + 0.5f * gravity * time * time, 0.0f);
			Vector2 pathDirection = new Vector2(velocity.x, velocity.y + gravity * time).normalized;

			float groundHeight = 0.0f;
			Singleton<PhysicsManager>.Instance.GetGroundHeight((Vector2)position, ref groundHeight);

			positionNodes[i].position = position;
			positionNodes[i].normal = new Vector2(-pathDirection.y, pathDirection.x);
			positionNodes[i].heightAboveGround = position.y - groundHeight;

			if (FindClearRegion(position) || !FitUnderCeiling(prefab, ref positionNodes[i], groundHeight))
			{
				return false;
			}
		}

		SpawnChain(prefab, positionNodes);
		OnChainSpawned(state, positionNodes);
		return true;
	}

	private void OnPlayerLeftGround(Player player)
	{
		if (player != Player.Instance || !Location.Instance)
		{
			return;
		}

		Vector2 velocity = player.Actor.Velocity;

		if (velocity.x <= 0.0f)
		{
			return;
		}

		Vector3 position = player.transform.position;

		m_candidates.Clear();

		foreach (ChainState state in m_states)
		{
			if (state.IsLaunchChain && state.nextSpawnX <= position.x && IsBelowMaxCount(state))
			{
				m_candidates.Add(state);
			}
		}

		if (m_candidates.Count > 0)
		{
			TrySpawnLaunchChain(m_candidates[Random.Range(0, m_candidates.Count)], position, velocity);
		}
	}

	//--------------------------------------------------------------------------------------------
	// Housekeeping
	//--------------------------------------------------------------------------------------------

	private void DespawnChain(SpawnedChain spawnedChain)
	{
		if (spawnedChain.instance)
		{
			spawnedChain.instance.DespawnAll();
			Pool.Despawn(spawnedChain.instance);
		}
	}

	private void DespawnAllChains()
	{
		foreach (SpawnedChain spawnedChain in m_spawnedChains)
		{
			DespawnChain(spawnedChain);
		}

		m_spawnedChains.Clear();
	}

	/// <summary>
	/// Chains go once everything in them is gone, or once they are behind the camera.
	/// </summary>
	private void UpdateCulling(float cameraX)
	{
		for (int i = m_spawnedChains.Count - 1; i >= 0; --i)
		{
			SpawnedChain spawnedChain = m_spawnedChains[i];

			if (!spawnedChain.instance || !spawnedChain.instance.HasCollectables || spawnedChain.endX < cameraX - despawnBehindDistance)
			{
				m_spawnedChains.RemoveAt(i);
				DespawnChain(spawnedChain);
			}
		}
	}

	private void ResetSpawning()
	{
		DespawnAllChains();

		foreach (ChainState state in m_states)
		{
			state.nextSpawnX = float.MinValue;
		}

		m_nextFreeX = float.MinValue;
		m_minSpawnX = float.MinValue;
	}

	private void OnLocationLoaded()
	{
		ResetSpawning();
	}

	private void OnLocationUnloaded()
	{
		ResetSpawning();
	}

	private void OnLocationOriginChanged(Vector3 offset)
	{
		TransformUtils.MoveChildren(m_container, offset);

		foreach (ChainState state in m_states)
		{
			if (state.nextSpawnX != float.MinValue)
			{
				state.nextSpawnX += offset.x;
			}
		}

		foreach (SpawnedChain spawnedChain in m_spawnedChains)
		{
			spawnedChain.endX += offset.x;
		}

		if (m_nextFreeX != float.MinValue)
		{
			m_nextFreeX += offset.x;
		}

		if (m_minSpawnX != float.MinValue)
		{
			m_minSpawnX += offset.x;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		GameObject container = new GameObject("Collectables");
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

	private void OnEnable()
	{
		Player.LeftGround += OnPlayerLeftGround;
	}

	private void OnDisable()
	{
		Player.LeftGround -= OnPlayerLeftGround;
	}

	private void Update()
	{
		if (!Location.Instance || !MainCamera.Instance)
		{
			return;
		}

		float cameraX = MainCamera.Instance.transform.position.x;
		float cursorX = (Player.Instance ? Player.Instance.transform.position.x : cameraX) + spawnAheadDistance;

		// Separations start counting at the mission start
		float startX = (Mission.Instance ? Mission.Instance.StartPos.x : 0.0f) + Location.Instance.AccumulatedOriginOffset.x;

		foreach (ChainState state in m_states)
		{
			if (state.nextSpawnX == float.MinValue)
			{
				state.nextSpawnX = startX + RollSeparation(state);
			}
		}

		UpdateCulling(cameraX);
		UpdateGroundChains(cursorX);

		m_minSpawnX = cursorX;
	}
}
