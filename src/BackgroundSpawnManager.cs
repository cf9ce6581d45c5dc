/*
 * Streams decorative props along x ahead of the camera and returns them to the pool behind it,
 * with one spawn cursor per background layer. Each layer draws from a shuffled queue where a
 * prefab appears occurances times; TrySpawn asks the terrain for a spot clear of blacklisted chunk
 * categories and places the prefab at the cursor. FixedUpdate builds all layer state lazily after
 * a location loads, then culls and spawns each step, and location events reset, clear or shift
 * that state.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundSpawnManager : Singleton<BackgroundSpawnManager>
{
	#region Private Variables

	/// <summary>
	/// Per-prefab state: the earliest cursor x at which this prefab may be placed again, pushed on
	/// by a random separation after each spawn.
	/// </summary>
	[System.Serializable]
	private class SpawnInfo
	{
		public float nextValidSpawnPosX;
		public BackgroundObject prefab	= null;
	}

	/// <summary>
	/// Per-layer state: posX is the cursor where the next prop's left edge goes, maxObjectCount the
	/// size of the last shuffled queue, and the camera widths are measured at the deepest z of the
	/// layer's prefabs.
	/// </summary>
	[System.Serializable]
	private class LayerInfo
	{
		public float posX				= 0;
		public int maxObjectCount		= 0;

		public float maxPosZ			= 0;
		public float leftCameraWidth	= 0;
		public float rightCameraWidth	= 0;

		public List<SpawnInfo> queue	= new List<SpawnInfo>();
	}

	[System.Serializable]
	private class SpawnedObject
	{
		public BackgroundObject obj		= null;
		public Vector3 cullPos;
	}

	private Transform m_container		= null;
	
	private BackgroundObject[] m_prefabs				= null;
	private SpawnInfo[] m_spawnInfoList					= null;
	private List<SpawnedObject> m_spawnedObjects		= new List<SpawnedObject>();
	private LayerInfo[] m_layers						= null;

	private bool m_isSpawnPosInitialised	= false;

	private const int MaxIterationsPerUpdate= 10;

	#endregion

	#region Private Methods

	/// <summary>
	/// Removes props whose right edge has passed more than the layer's left camera width behind the
	/// camera; the index only advances when nothing was removed, so RemoveAt does not skip an
	/// entry.
	/// </summary>
	private void UpdateCulling()
	{
		Camera mainCam = Camera.main;
		if (!mainCam)
		{
			return;
		}

		float cameraPosX = mainCam.transform.position.x;

		for (int IndexA = 0; IndexA < m_spawnedObjects.Count;)
		{
			LayerInfo layer = m_layers[(int)m_spawnedObjects[IndexA].obj.layer];
			float cullPos = cameraPosX - layer.leftCameraWidth;

			if (m_spawnedObjects[IndexA].cullPos.x < cullPos)
			{
				Pool.Despawn(m_spawnedObjects[IndexA].obj);
				m_spawnedObjects.RemoveAt(IndexA);
			}
			else
			{
				++IndexA;
			}
		}
	}


	/// <summary>
	/// Tries to place one prop and returns false when it cannot, which ends that layer's loop for
	/// this step. On failure the cursor either moves forward to the nearest point where some prefab
	/// may fit, or stays because it is past the camera's right spawn edge.
	/// </summary>
	private bool TrySpawn(int layerIndex)
	{
		LayerInfo layer = m_layers[layerIndex];

		SpawnInfo validSpawnInfo = null;
		float lowestValidSpawnPosX = float.MaxValue;

		// find a valid prefab

		for (int IndexA = 0; IndexA < layer.maxObjectCount; ++IndexA)
		{
			// Only the queue front is tested, and one whose separation has not elapsed is skipped;
			// at most one full queue length of candidates is examined.
			if (layer.posX >= layer.queue[0].nextValidSpawnPosX)
			{
				BackgroundObject testPrefab = layer.queue[0].prefab;

				bool blackListDidAffectedResult = false;
				float testSpawnPosX = Singleton<Terrain>.Instance.GetNextPosWithoutChunkCategories(layer.posX, testPrefab.LocalBounds.extents.x * 2f, testPrefab.terrainChunkBlackList, ref blackListDidAffectedResult);

				// there is no way to escape banned chunks and found other valid position
				// else if blacklist was not empty, but there is no valid alternative to escape blacklisted chunk and we are at the maximum distance then accept current position
				if (testSpawnPosX == layer.posX && blackListDidAffectedResult
					|| testSpawnPosX <= layer.posX && testPrefab.terrainChunkBlackList.Count == 0)
				{
					// The accepted entry stays at the queue front and is removed only after a
					// spawn, so a refusal at the camera edge retries the same prefab next step.
					validSpawnInfo = layer.queue[0];
					break;
				}
				// we moved forward
				else
				{
					// The terrain moved this prefab forward, so it may not be placed before that
					// point.
					layer.queue[0].nextValidSpawnPosX = testSpawnPosX;
					lowestValidSpawnPosX = Mathf.Min(lowestValidSpawnPosX, testSpawnPosX);
				}
			}

			// Rejected and not-ready entries are dropped; an emptied queue is refilled and
			// reshuffled so the loop can go on.
			layer.queue.RemoveAt(0);

			if (layer.queue.Count == 0)
			{
				ShuffleSpawnQueue(layerIndex);
			}
		}


		// no valid prefab, pick the one with the closest reachable distance

		if (validSpawnInfo == null)
		{
			// No candidate reported a forward point, so fall back to the nearest separation point
			// among this layer's prefabs.
			if (lowestValidSpawnPosX == float.MaxValue)
			{
				foreach (SpawnInfo info in m_spawnInfoList)
				{
					if ((int)info.prefab.layer == layerIndex)
					{
						lowestValidSpawnPosX = Mathf.Min(lowestValidSpawnPosX, info.nextValidSpawnPosX);
					}
				}
			}
			// The cursor only moves forward: with posX 10 and nearest point 14, the next attempt
			// starts at 14.
			layer.posX = Mathf.Max(layer.posX, lowestValidSpawnPosX);

			return false;
		}
		

		BackgroundObject prefab = validSpawnInfo.prefab;

		Vector3 cameraPos = MainCamera.Instance.transform.position;
		float maxSpawnPosX = cameraPos.x + layer.rightCameraWidth;

		// Spawning stops just past the right side of the view; the cursor waits until the camera
		// catches up.
		if (layer.posX > maxSpawnPosX)
		{
			return false;
		}

		Vector3 worldPos = new Vector3(layer.posX, 0);
		// Puts the bounds' left edge on the cursor: with min.x -2 and posX 10 the pivot lands at
		// 12.
		worldPos.x -= prefab.LocalBounds.min.x;

		if (prefab.matchTerrainHeight)
		{
			worldPos.y = Singleton<Terrain>.Instance.GetExtrapolatedHeight(worldPos.x);
		}
		else
		{
			worldPos.y = 0f;
		}

		var rotation = prefab.randomiseRotation ? Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) : Quaternion.identity;
		
		GameObject instance = Pool.Spawn(prefab.gameObject, worldPos, rotation);

		m_spawnedObjects.Add(new SpawnedObject
		{
			obj = instance.GetComponent<BackgroundObject>(),
			cullPos = (worldPos + prefab.LocalBounds.max),
		} );

		instance.transform.parent = m_container;

		// Advance by the bounds width minus the trim, so props can overlap: width 4 and trim 0.5
		// take posX from 10 to 13.5, and this prefab's next spot becomes 13.5 plus a random
		// separation.
		layer.posX += prefab.LocalBounds.extents.x * 2f;
		layer.posX -= prefab.boundsTrimX;
		validSpawnInfo.nextValidSpawnPosX = layer.posX + prefab.separation.GetRandomValue();

		layer.queue.RemoveAt(0);
		if (layer.queue.Count == 0)
		{
			ShuffleSpawnQueue(layerIndex);
		}

		return true;
	}


	private void UpdateSpawning(int layerIndex)
	{
		LayerInfo layer = m_layers[layerIndex];

		// ignore empty layers
		if (layer.queue.Count == 0)
		{
			return;
		}

		int iterationCount = 0;
		// The do-while lets a layer make up to 11 successful spawns per step before stopping.
		do
		{
			if (TrySpawn(layerIndex))
			{
				++iterationCount;
			}
			else
			{
				break;
			}
		}
		while (iterationCount <= MaxIterationsPerUpdate);
	}


	private void UpdateSpawning()
	{
		for (int i = 0; i < m_layers.Length; ++i)
		{
			UpdateSpawning(i);
		}
	}


	/// <summary>
	/// Refills a layer's queue with each of its prefabs repeated occurances times, so a prefab with
	/// occurances 0 is never queued, then shuffles it.
	/// </summary>
	private void ShuffleSpawnQueue(int layerIndex)
	{
		LayerInfo layer = m_layers[layerIndex];

		layer.queue.Clear();
		foreach (SpawnInfo info in m_spawnInfoList)
		{
			if ((int)info.prefab.layer == layerIndex)
			{
				for (int x = 0; x < info.prefab.occurances; ++x)
				{
					layer.queue.Add(info);
				}
			}
		}

		ListUtils.Shuffle(layer.queue);
		layer.maxObjectCount = layer.queue.Count;
	}


	/// <summary>
	/// Returns every live prop to the pool and empties the layer queues; cursors and spawn info are
	/// left as they are.
	/// </summary>
	private void ClearCurrentSpawns()
	{
		foreach (SpawnedObject info in m_spawnedObjects)
		{
			Pool.Despawn(info.obj);
		}
		m_spawnedObjects.Clear();

		for (int i = 0; i < m_layers.Length; ++i)
		{
			m_layers[i].queue.Clear();
		}
	}


	private void OnLocationLoaded()
	{
		// Clearing the flag makes the next FixedUpdate rebuild spawn info, queues and cursors for
		// the new prefab set.
		m_isSpawnPosInitialised = false;
		m_prefabs = Location.Instance.spawnSettings.backgroundObjects;
	}


	private void OnLocationUnloaded()
	{
		ClearCurrentSpawns();

		m_spawnInfoList = new SpawnInfo[0];
	}


	/// <summary>
	/// When the world origin is rebased, props, cursors, separation points and cull points all
	/// shift by the same offset so their distances are kept.
	/// </summary>
	private void OnLocationOriginChanged(Vector3 offset)
	{
		TransformUtils.MoveChildren(m_container, offset);

		for (int i = 0; i < m_spawnInfoList.Length; ++i)
		{
			m_spawnInfoList[i].nextValidSpawnPosX += offset.x;
		}

		for (int i = 0; i < m_layers.Length; ++i)
		{
			m_layers[i].posX += offset.x;
		}

		foreach (SpawnedObject info in m_spawnedObjects)
		{
			info.cullPos += offset;
		}
	}

	#endregion

	#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();

		Location.Loaded += OnLocationLoaded;
		Location.Unloaded += OnLocationUnloaded;
		Location.OriginChanged += OnLocationOriginChanged;

		m_spawnInfoList = new SpawnInfo[0];

		// One layer entry per BackgroundLayer name; a prefab's layer is cast to int to index this
		// array.
		m_layers = new LayerInfo[System.Enum.GetNames(typeof(BackgroundLayer)).Length];
		for (int i = 0; i < m_layers.Length; ++i)
		{
			m_layers[i] = new LayerInfo();
		}

		GameObject newObj = new GameObject("Background");
		newObj.transform.parent = transform;
		m_container = newObj.transform;
	}


	private void FixedUpdate()
	{
		// if paused simulation does not happen, but game wants to spawn thouse objects -=> infinite loop

		if (!Location.Instance)
		{
			return;
		}

		// Nothing is set up or spawned until the loaded location supplies at least one prefab.
		if (m_prefabs.Length == 0)
		{
			return;
		}

		// setup spawn positions on layers and every single spawn object in it (once) at start

		if (!m_isSpawnPosInitialised)
		{
			m_spawnInfoList = new SpawnInfo[m_prefabs.Length];
			for (int index = 0; index < m_prefabs.Length; ++index)
			{
				m_spawnInfoList[index] = new SpawnInfo();
				m_spawnInfoList[index].prefab = m_prefabs[index];
			}

			for (int index = 0; index < m_layers.Length; ++index)
			{
				ShuffleSpawnQueue(index);
			}

			float startMissionX = Mission.Instance.StartPos.x;
			for (int index = 0; index < m_layers.Length; ++index)
			{
				LayerInfo layer = m_layers[index];

				layer.maxPosZ = 0;
				for (int spawnIdx = 0; spawnIdx < m_spawnInfoList.Length; ++spawnIdx)
				{
					if ((int)m_spawnInfoList[spawnIdx].prefab.layer == index)
					{
						layer.maxPosZ = Mathf.Max(layer.maxPosZ, m_spawnInfoList[spawnIdx].prefab.LocalBounds.max.z);
					}
				}

				MainCamera.Instance.GetMaximumWorldWidth(layer.maxPosZ, out layer.leftCameraWidth, out layer.rightCameraWidth);
				// The cursor starts one left camera width behind the mission start, so the
				// starting view gets filled.
				layer.posX = startMissionX - layer.leftCameraWidth;
			}

			for (int i = 0; i < m_spawnInfoList.Length; ++i)
			{
				LayerInfo layer = m_layers[(int)m_spawnInfoList[i].prefab.layer];
				m_spawnInfoList[i].nextValidSpawnPosX = layer.posX + m_spawnInfoList[i].prefab.separation.GetRandomValue();
			}
			
			for (int index = 0; index < m_layers.Length; ++index)
			{
				LayerInfo layer = m_layers[index];
				// The cursor then jumps to the earliest first separation point of its prefabs; a
				// layer with no prefabs keeps float.MaxValue.
				layer.posX = float.MaxValue;
				for (int spawnIdx = 0; spawnIdx < m_spawnInfoList.Length; ++spawnIdx)
				{
					if ((int)m_spawnInfoList[spawnIdx].prefab.layer == index)
					{
						layer.posX = Mathf.Min(layer.posX, m_spawnInfoList[spawnIdx].nextValidSpawnPosX);
					}
				}
			}

			m_isSpawnPosInitialised = true;
		}

		UpdateCulling();

		UpdateSpawning();
	}


	private void LateUpdate()
	{
		for (int i = 0; i < m_spawnedObjects.Count; ++i)
		{
			SpawnedObject spawnedObj = m_spawnedObjects[i];
			// Props that do not follow the terrain are pinned each frame to the sky dome's ground
			// plane height instead of the y of 0 set at spawn.
			if (!spawnedObj.obj.matchTerrainHeight)
			{
				if (SkyDome.Instance)
				{
					Vector3 pos = spawnedObj.obj.transform.position;
					pos.y = SkyDome.Instance.transform.position.y + SkyDome.Instance.groundPlaneOffset;
					spawnedObj.obj.transform.position = pos;
				}
			}
		}
	}


	/// <summary>
	/// Draws each layer cursor at terrain height, red when it is past the right spawn edge and
	/// TrySpawn would refuse.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (Singleton<Terrain>.Instance)
		{
			foreach (LayerInfo layer in m_layers)
			{
				Gizmos.color = Color.magenta;

				Vector3 cameraPos = MainCamera.Instance.transform.position;
				float maxSpawnPosX = cameraPos.x + layer.rightCameraWidth;

				if (layer.posX > maxSpawnPosX)
				{
					Gizmos.color = Color.red;
				}

				float spawnHeight = Singleton<Terrain>.Instance.GetExtrapolatedHeight(layer.posX);
				Gizmos.DrawLine(new Vector3(layer.posX, spawnHeight, layer.maxPosZ), new Vector3(layer.posX, spawnHeight + 100, layer.maxPosZ));
				Gizmos.DrawLine(new Vector3(layer.posX, spawnHeight, 0f), new Vector3(layer.posX, spawnHeight, layer.maxPosZ));
			}
		}
	}
	#endregion
}
