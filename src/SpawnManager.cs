/*
 * Spawns and despawns world objects for one layer of a location as the view moves along x. Each
 * manager claims its layer's slot in a static array in Awake. On Location.Loaded it clears
 * everything and makes an automatic ParamsState for each spawn params of its layer. Each Update
 * culls instances behind the camera, then spawns due queued entries, then spawns automatic params
 * up to the cursor, and finally records that cursor as m_minSpawnX. Stored positions are world x,
 * converted from mission distance through StartX. On an origin shift the container's children and
 * every stored x move by the same offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the location's spawn params of one layer on the ground ahead of the player (or the
/// camera), each at its own separation, and despawns what falls behind the camera. Queued spawns
/// wait until the spawn cursor reaches their mission distance; manual spawns go where they are
/// told. Every spawn honours the Modifier_SpawnParams* modifiers of its category unless its flags
/// say otherwise.
/// </summary>
public class SpawnManager : MonoBehaviour
{
	[Flags]
	public enum SpawnFlags
	{
		None				= 0,
		/// <summary>Spawn before the params' required distance.</summary>
		IgnoreDistance		= 1 << 0,
		/// <summary>Spawn past the params' limit of active spawns.</summary>
		IgnoreSpawnLimit	= 1 << 1,
	}

	[Serializable]
	public class QueuedSpawn
	{
		public SpawnParams spawnParams;
		public SpawnFlags flags;
		[Tooltip("Mission distance at which it spawns")]
		public int distance;
		[NonSerialized]
		public Action<GameObject> onSpawned;
	}

	public SpawnLayer layer;

	[Header("Spawning")]
	[Tooltip("Distance ahead of the player at which things spawn")]
	public float spawnAheadDistance = 150.0f;
	[Tooltip("Spawns this far behind the camera are despawned")]
	public float despawnBehindDistance = 100.0f;
	public int maxSpawnsPerUpdate = 10;

	//--------------------------------------------------------------------------------------------
	// Public
	//--------------------------------------------------------------------------------------------

	public static SpawnManager GetInstance(SpawnLayer layer)
	{
		// Null when no manager of that layer is awake.
		return s_instances[(int)layer];
	}

	/// <summary>
	/// Spawns the params once the spawn cursor reaches the mission distance, keeping to the
	/// params' separation. onSpawned gets the instance.
	/// </summary>
	public void QueueSpawn(SpawnParams spawnParams, SpawnFlags flags, int distance, Action<GameObject> onSpawned = null)
	{
		QueuedSpawn queuedSpawn = new QueuedSpawn();
		queuedSpawn.spawnParams = spawnParams;
		queuedSpawn.flags = flags;
		queuedSpawn.distance = distance;
		queuedSpawn.onSpawned = onSpawned;
		// No checks are made here. UpdateQueue retests the entry every frame, so an entry that
		// never passes CanSpawn stays queued until Clear.
		m_queue.Add(queuedSpawn);
	}

	/// <summary>
	/// Spawns at once at the given place, unless the params may not spawn now. Returns the
	/// instance, or null.
	/// </summary>
	public GameObject ManualSpawn(SpawnParams spawnParams, Vector3 position, Quaternion rotation, SpawnFlags flags)
	{
		ParamsState state = GetState(spawnParams);

		if (!CanSpawn(state, position.x, flags))
		{
			return null;
		}

		// Uses Spawn rather than SpawnOnGround, so the position is taken as given and lastSpawnX
		// and nextSpawnX are left alone. Manual spawns never push back automatic ones.
		return Spawn(state, position, rotation);
	}

	/// <summary>
	/// Applies the current separation multiplier of the category to the next spawn of its params.
	/// </summary>
	public void RecalculateSeparation(string category)
	{
		foreach (ParamsState state in m_states)
		{
			if (state.spawnParams.category == category)
			{
				// Reapplies the multiplier to the separation already rolled, without a new roll.
				// Example: lastSpawnX 200, separation 40, multiplier changed from 1 to 0.5 gives
				// nextSpawnX 220 instead of 240.
				UpdateNextSpawnX(state);
			}
		}
	}

	//--------------------------------------------------------------------------------------------
	// Private
	//--------------------------------------------------------------------------------------------

	private class ParamsState
	{
		public SpawnParams spawnParams;
		public bool isAutomatic;
		/// <summary>World x the separation is counted from.</summary>
		public float lastSpawnX = float.MinValue;
		/// <summary>Separation rolled for the next spawn, before the multiplier.</summary>
		public float separation;
		/// <summary>
		/// float.MinValue means no slot is known yet. Queued spawns of params that are not
		/// automatic are then limited only by their distance and m_minSpawnX.
		/// </summary>
		public float nextSpawnX = float.MinValue;
		public List<GameObject> instances = new List<GameObject>();
	}

	/// <summary>
	/// One slot per SpawnLayer, indexed by the enum value.
	/// </summary>
	private static SpawnManager[] s_instances = new SpawnManager[Enum.GetNames(typeof(SpawnLayer)).Length];

	private Transform m_container;
	private List<ParamsState> m_states = new List<ParamsState>();
	private List<QueuedSpawn> m_queue = new List<QueuedSpawn>();
	/// <summary>
	/// The spawn cursor of the last update. Late spawns go no nearer than this, so they stay out of
	/// view.
	/// </summary>
	private float m_minSpawnX = float.MinValue;

	private float StartX
	{
		get
		{
			float startX = Mission.Instance ? Mission.Instance.StartPos.x : 0.0f;
			// Adds the accumulated origin offset, so a mission distance keeps naming the same
			// ground after origin shifts.
			return startX + Location.Instance.AccumulatedOriginOffset.x;
		}
	}

	private float DistanceToX(float distance)
	{
		// Example: StartX 100 and distance 250 give x 350.
		return StartX + distance;
	}

	private float XToDistance(float x)
	{
		return x - StartX;
	}

	private ParamsState GetState(SpawnParams spawnParams)
	{
		// Matched by reference. The first request for a params creates its state, so each params
		// has at most one state until Clear.
		foreach (ParamsState state in m_states)
		{
			if (state.spawnParams == spawnParams)
			{
				return state;
			}
		}

		ParamsState newState = new ParamsState();
		newState.spawnParams = spawnParams;
		m_states.Add(newState);
		return newState;
	}

	private void AddAutomatic(SpawnParams spawnParams)
	{
		if (!spawnParams)
		{
			return;
		}

		ParamsState state = GetState(spawnParams);
		state.isAutomatic = true;
		// The first automatic spawn is counted from mission distance 0, so it lands at StartX plus
		// separation times multiplier.
		state.lastSpawnX = DistanceToX(0.0f);
		state.separation = spawnParams.separation.GetRandomValue();
		UpdateNextSpawnX(state);
	}

	private void UpdateNextSpawnX(ParamsState state)
	{
		if (state.lastSpawnX == float.MinValue)
		{
			// Without a spawn origin, nextSpawnX is left as it is.
			return;
		}

		state.nextSpawnX = state.lastSpawnX + state.separation * Modifier_SpawnParamsSeparationMultiplier.GetValue(state.spawnParams.category);
	}

	private int GetActiveCount(ParamsState state)
	{
		// Destroyed or deactivated instances are dropped here, so only live ones count against the
		// limit.
		state.instances.RemoveAll(instance => !instance || !instance.activeSelf);
		return state.instances.Count;
	}

	private bool IsAtSpawnLimit(ParamsState state)
	{
		SpawnParams spawnParams = state.spawnParams;

		// Zero or less means no limit.
		if (spawnParams.maxActiveSpawns <= 0)
		{
			return false;
		}

		// The limit can be fractional. Example: 3 times 1.5 is 4.5, so spawning stops once 5 are
		// active.
		float maxActiveSpawns = spawnParams.maxActiveSpawns * Modifier_SpawnParamsMaxActiveSpawns.GetValue(spawnParams.category);
		return GetActiveCount(state) >= maxActiveSpawns;
	}

	private bool IsRequiredDistanceReached(ParamsState state, float x)
	{
		return XToDistance(x) >= state.spawnParams.requiredDistance || Modifier_SpawnParamsIgnoreRequiredDistance.Test(state.spawnParams.category);
	}

	private bool CanSpawn(ParamsState state, float x, SpawnFlags flags)
	{
		// The prevent modifier is checked before the flags, so no flag can get past it.
		if (Modifier_SpawnParamsPreventSpawning.Test(state.spawnParams.category))
		{
			return false;
		}

		if ((flags & SpawnFlags.IgnoreDistance) == 0 && !IsRequiredDistanceReached(state, x))
		{
			return false;
		}

		if ((flags & SpawnFlags.IgnoreSpawnLimit) == 0 && IsAtSpawnLimit(state))
		{
			return false;
		}

		return true;
	}

	private GameObject Spawn(ParamsState state, Vector3 position, Quaternion rotation)
	{
		List<GameObject> prefabs = state.spawnParams.prefabs;

		if (prefabs.Count == 0)
		{
			// In SpawnOnGround the separation has already advanced by this point, so an empty
			// prefab list skips the slot.
			return null;
		}

		GameObject prefab = prefabs[UnityEngine.Random.Range(0, prefabs.Count)];
		GameObject instance = Pool.Spawn(prefab, position, rotation);
		// Parented under the container so that OnLocationOriginChanged moves it with the other
		// spawns.
		instance.transform.parent = m_container;
		state.instances.Add(instance);
		return instance;
	}

	/// <summary>
	/// Spawns on the ground at x and counts the separation to the next spawn from there.
	/// </summary>
	private GameObject SpawnOnGround(ParamsState state, float x)
	{
		SpawnParams spawnParams = state.spawnParams;
		Vector3 position = new Vector3(x, 0.0f, 0.0f);
		Vector2 normal = Vector2.up;
		// The ground query fills the height and normal by reference at x.
		Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(position.x, ref position.y, ref normal);
		position.y += spawnParams.terrainHeightOffset;

		Quaternion rotation = spawnParams.matchSlopeRotation ? GeometryUtils.QuaternionFromUp(normal) : Quaternion.identity;

		state.lastSpawnX = x;
		// Each spawn rolls a fresh separation, counted from this x.
		state.separation = spawnParams.separation.GetRandomValue();
		UpdateNextSpawnX(state);

		return Spawn(state, position, rotation);
	}

	private void UpdateQueue(float cursorX)
	{
		int index = 0;

		while (index < m_queue.Count)
		{
			QueuedSpawn queuedSpawn = m_queue[index];
			ParamsState state = GetState(queuedSpawn.spawnParams);
			// The spawn x is the furthest of three values: the queued distance, the params' next
			// slot and last frame's cursor. Example: StartX 0, distance 500, nextSpawnX 520 and
			// m_minSpawnX 480 give 520, which spawns once the cursor reaches 520.
			float x = Mathf.Max(DistanceToX(queuedSpawn.distance), Mathf.Max(state.nextSpawnX, m_minSpawnX));

			if (x <= cursorX && CanSpawn(state, x, queuedSpawn.flags))
			{
				// The entry is removed before spawning, and index is not advanced because the list
				// has shifted. An entry queued by onSpawned is appended and tested within this
				// same loop.
				m_queue.RemoveAt(index);

				GameObject instance = SpawnOnGround(state, x);

				// If Spawn returned null, the entry is gone without a callback.
				if (instance && queuedSpawn.onSpawned != null)
				{
					queuedSpawn.onSpawned(instance);
				}
			}
			else
			{
				index++;
			}
		}
	}

	private void UpdateAutomatic(ParamsState state, float cursorX)
	{
		// Caps spawns per params per frame, for example after a large jump ahead. The rest follow
		// on later frames.
		for (int i = 0; i < maxSpawnsPerUpdate; ++i)
		{
			if (state.nextSpawnX > cursorX)
			{
				return;
			}

			// Late slots are moved no nearer than last frame's cursor. For example, after the
			// spawn limit frees up, the object appears at the edge rather than at an old slot
			// already in view.
			float x = Mathf.Max(state.nextSpawnX, m_minSpawnX);

			// Not yet allowed here: the next try is where it will be
			if (!IsRequiredDistanceReached(state, x))
			{
				// Here x is below the required distance, so the next pass uses at least that
				// distance and passes this test. It returns at the top instead if that distance is
				// beyond the cursor.
				state.nextSpawnX = DistanceToX(state.spawnParams.requiredDistance);
				continue;
			}

			if (!CanSpawn(state, x, SpawnFlags.None))
			{
				// Blocked by the limit or a modifier: nextSpawnX is kept and retried next frame.
				return;
			}

			SpawnOnGround(state, x);
		}
	}

	private void UpdateCulling(float cameraX)
	{
		// Example: camera at 1000 and despawnBehindDistance 100 despawn everything left of 900.
		float cullX = cameraX - despawnBehindDistance;

		foreach (ParamsState state in m_states)
		{
			// Runs backwards so that RemoveAt skips no element.
			for (int i = state.instances.Count - 1; i >= 0; --i)
			{
				GameObject instance = state.instances[i];

				if (!instance || !instance.activeSelf)
				{
					state.instances.RemoveAt(i);
				}
				else if (instance.transform.position.x < cullX)
				{
					state.instances.RemoveAt(i);
					Pool.Despawn(instance);
				}
			}
		}
	}

	private void Clear()
	{
		foreach (ParamsState state in m_states)
		{
			foreach (GameObject instance in state.instances)
			{
				// Only active instances are handed to Pool.Despawn.
				if (instance && instance.activeSelf)
				{
					Pool.Despawn(instance);
				}
			}
		}

		// All states go, including those made by ManualSpawn or QueueSpawn, so the next load
		// starts fresh.
		m_states.Clear();
		m_queue.Clear();
		m_minSpawnX = float.MinValue;
	}

	private void OnLocationLoaded()
	{
		Clear();

		Location.SpawnSettings spawnSettings = Location.Instance.spawnSettings;

		switch (layer)
		{
			case SpawnLayer.NPCs:
				foreach (SpawnParams spawnParams in spawnSettings.npcSpawnParams)
				{
					AddAutomatic(spawnParams);
				}
				break;

			case SpawnLayer.Game:
				foreach (SpawnParams spawnParams in spawnSettings.spawnParams)
				{
					AddAutomatic(spawnParams);
				}
				foreach (SpawnParams spawnParams in spawnSettings.cloudSpawnParams)
				{
					AddAutomatic(spawnParams);
				}
				// A null marker params is ignored by AddAutomatic.
				AddAutomatic(spawnSettings.distanceMarkerSpawnParams);

				if (spawnSettings.initialQueuedSpawns != null)
				{
					foreach (QueuedSpawn queuedSpawn in spawnSettings.initialQueuedSpawns)
					{
						// onSpawned is not serialized, so these entries spawn without a callback.
						QueueSpawn(queuedSpawn.spawnParams, queuedSpawn.flags, queuedSpawn.distance);
					}
				}
				break;
		}
	}

	private void OnLocationUnloaded()
	{
		Clear();
	}

	private void OnLocationOriginChanged(Vector3 offset)
	{
		TransformUtils.MoveChildren(m_container, offset);

		foreach (ParamsState state in m_states)
		{
			// The float.MinValue sentinels are kept exact, so the equality checks against them
			// still hold.
			if (state.lastSpawnX != float.MinValue)
			{
				state.lastSpawnX += offset.x;
			}

			if (state.nextSpawnX != float.MinValue)
			{
				state.nextSpawnX += offset.x;
			}
		}

		if (m_minSpawnX != float.MinValue)
		{
			m_minSpawnX += offset.x;
		}
	}

	private void Awake()
	{
		// The last manager of a layer to wake takes its slot; OnDestroy clears the slot only if it
		// still holds this manager.
		s_instances[(int)layer] = this;

		GameObject container = new GameObject("Spawns_" + layer);
		container.transform.parent = transform;
		m_container = container.transform;

		Location.Loaded += OnLocationLoaded;
		Location.Unloaded += OnLocationUnloaded;
		Location.OriginChanged += OnLocationOriginChanged;
	}

	private void OnDestroy()
	{
		if (s_instances[(int)layer] == this)
		{
			s_instances[(int)layer] = null;
		}

		Location.Loaded -= OnLocationLoaded;
		Location.Unloaded -= OnLocationUnloaded;
		Location.OriginChanged -= OnLocationOriginChanged;
	}

	private void Update()
	{
		if (!Location.Instance || !MainCamera.Instance)
		{
			return;
		}

		float cameraX = MainCamera.Instance.transform.position.x;
		// The cursor runs ahead of the player, or of the camera when there is no player.
		float cursorX = (Player.Instance ? Player.Instance.transform.position.x : cameraX) + spawnAheadDistance;

		UpdateCulling(cameraX);
		// Queued spawns run before automatic ones, so they take a params' slot first within the
		// frame.
		UpdateQueue(cursorX);

		foreach (ParamsState state in m_states)
		{
			if (state.isAutomatic)
			{
				UpdateAutomatic(state, cursorX);
			}
		}

		// Set last, so this frame's spawns were limited by the previous cursor.
		m_minSpawnX = cursorX;
	}
}
