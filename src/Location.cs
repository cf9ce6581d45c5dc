using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Root of a loaded location. Only one exists at a time, reachable through Instance; loading
/// another destroys the previous one first.
/// </summary>
public class Location : MonoBehaviour
{
	[Serializable]
	public class AssetSettings
	{
		public Bundle[] environmentBundles;
		public string[] actorItemSetNames;
	}

	[Serializable]
	public class SpawnSettings
	{
		public TerrainChunkSet initialChunkSet;
		public SpawnManager.QueuedSpawn[] initialQueuedSpawns;
		public SpawnParams[] spawnParams;
		public SpawnParams[] npcSpawnParams;
		public SpawnParams[] npcTitleSpawnParams;
		public SpawnParams[] cloudSpawnParams;
		public SpawnParams distanceMarkerSpawnParams;
		public SpawnParams bestDistanceSign;
		public BackgroundObject[] backgroundObjects;
		public Threat threatPrefab;
		public float playerSpawnHeightOffset = 3.0f;
		public FloatRange npcTitleSpawnDelay = new FloatRange(2.0f, 10.0f);
		public float npcTitleSpawnPosition = -25.0f;
		public List<Powerup> powerups = new List<Powerup>();
	}

	[Serializable]
	public class EnvironmentSettings
	{
		public CameraSettings cameraSettings;
		public Vector3 titlePivotOffset;
		public SkyDome skyDomePrefab;
		public GameObject[] otherPrefabs;
		public float terrainLightmapScale;
		public Texture2D[] lightmaps;
		public ModifiableFloat gravity = (ModifiableFloat)(-50.0f);
		public float lateralDragMultiplier = 1.0f;
		public float backgroundObjectLightmapScale = 1.0f;
	}

	// Preferences -------------------------------------------------

	public AssetSettings assetSettings;
	public SpawnSettings spawnSettings;
	public EnvironmentSettings environmentSettings;
	public Player deadPlayerPrefab;

	[Tooltip("Run the game with this location to automatically populate preallocations list")]
	public Pool.Preallocation[] preallocations;

	// Accessors ---------------------------------------------------

    public static Location Instance { get; private set; }

	public Player GetDeadPlayerPrefab()
	{
		return deadPlayerPrefab;
	}
	
	// Public - Location ---------------------------------------------
	
		public static void Load(string locationName)
		{
			// Asking for the location already loaded skips the destroy and instantiate, and only
			// raises Unloaded then Loaded with the origin offset cleared.
			if (Instance && (Instance.name == locationName))
			{
				// Hot reload
				Instance.Reload();
				return;
			}

	        // Bundles references only need to belong to a scope while they are being instantiated; in the case of locations, this keeps them loaded and loadable from bundles until the end
			BundleManager.Instance.BeginReferenceScope(locationName);
	
	        // The old location goes immediately, so its OnDestroy releases its bundle and item set
	        // references before the new prefab is loaded.
	        if (Instance)
	        {
	            DestroyImmediate(Instance.gameObject);
	        }

			// Setup the location graph
			Location locationPrefab = AssetManager.LoadAsset<Location>("Locations/" + locationName);
	        // A missing prefab leaves Instance pointing at the destroyed location and the
	        // reference scope still open.
	        if (locationPrefab == null)
	        {
	            return;
	        }

			// Instantiate the location
			Instance = Instantiate<Location>(locationPrefab);
	        // Drops the "(Clone)" suffix so a later Load with the same name takes the hot reload
	        // path.
	        Instance.name = locationPrefab.name;
			Instance.OnInstantiated();
	
			// Unload the unneeded assets
			AssetManager.UnloadAsset(locationPrefab);
		}
		
		/// <summary>
		/// Listeners see Unloaded before Loaded, with the origin offset reset between them.
		/// </summary>
		public void Reload()
		{
			Unloaded();
	        m_accumulatedOriginOffset = Vector2.zero;
			Loaded();
		}

	    public Vector2 AccumulatedOriginOffset
	    {
	        get { return m_accumulatedOriginOffset; }
	    }

		public void SpawnThreat(float posX)
		{
			if (spawnSettings.threatPrefab == null)
			{
				return;
			}

			// Create position
			Vector3 position = new Vector3(posX, 0.0f);
			// Threat sits on the terrain height at posX; y starts at zero only until this call.
			position.y = Singleton<Terrain>.Instance.GetExtrapolatedHeight(position.x);
	
			// Instantiate Threat
			Threat threat = (Instantiate(spawnSettings.threatPrefab, position, Quaternion.identity) as Threat);
			threat.transform.parent = transform;		// Keep this highest level for now, we can attach to other things as needed
		}

	    /// <summary>
	    /// Shifts the world so the camera lands near whole-unit zero. A camera at (10000.4, 3.6)
	    /// gives an offset of (-10000, -4).
	    /// </summary>
	    public void RecentreOrigin()
	    {
	        Vector2 currentOriginOffset = MainCamera.Instance.transform.position;
	        Vector2 nextOriginOffset = new Vector2(-Mathf.Round(currentOriginOffset.x), -Mathf.Round(currentOriginOffset.y));

            // Order matters: Pre lets listeners prepare (LowGravity moves particles to local
            // space), OriginChanged carries the shift, and Post restores state.
            if (PreOriginChanged != null) PreOriginChanged();

            // Running total of all shifts, so true world positions can still be recovered.
            m_accumulatedOriginOffset += nextOriginOffset;

            if (OriginChanged != null) OriginChanged(nextOriginOffset);

            if (PostOriginChanged != null) PostOriginChanged();
	    }

	// Privates --------------------------------------------------

		private const float RecentreOriginThresholdDistance = 10000f;
		private float m_titleSpawnTimer;
	    private Vector2 m_accumulatedOriginOffset;
		private List<GameObject> m_instances = new List<GameObject>();
		private List<SpawnParams> m_titleSpawnQueue = new List<SpawnParams>();
        
	    // Update title screen spawns (NPCs)
	    private void UpdateTitleSpawns()
		{
			if (Location.Instance.spawnSettings.npcTitleSpawnParams.Length == 0)
			{
				// No spawns, or shutting down
				return;
			}
		
			// Update spawn timer (spawn only runs while the title screen is showing)
			m_titleSpawnTimer -= Time.deltaTime;

			// Timer counts down only while the title screen is open, because Update calls this
			// only then.
			if (m_titleSpawnTimer > 0.0f)
			{
				return;
			}

			// Get spawn params array
			SpawnParams[] spawnParams = Instance.spawnSettings.npcTitleSpawnParams;
		
			if (spawnParams.Length == 0)
			{
				return;
			}
		
			// No more spawns queued?
			if (m_titleSpawnQueue.Count == 0)
			{
				// Spawn params the starting mount excludes never enter the queue. If every one is
				// excluded the queue stays empty and nothing spawns.
				StartingMount startingMount = Mission.Instance.GetCurrentStartingMount();

				// Add spawns to the queue (each spawn params is included twice)
				foreach (SpawnParams spawnParam in Instance.spawnSettings.npcTitleSpawnParams)
				{
					if (!startingMount || !startingMount.excludeTitleSpawnParams.Contains(spawnParam))
					{
						for (int i = 0; i < 2; ++i)
						{
							// Each allowed entry goes in twice, so every NPC type shows up twice
							// per shuffled cycle before the queue refills.
							m_titleSpawnQueue.Add(spawnParam);
						}
					}
				}

				// Shuffle
				ListUtils.Shuffle(m_titleSpawnQueue);
			}

			if (m_titleSpawnQueue.Count == 0)
			{
				return;
			}

			// Get next spawn params
			SpawnParams nextSpawnParams = m_titleSpawnQueue[0];
			m_titleSpawnQueue.RemoveAt(0);

			Vector3 spawnPosition = new Vector3(spawnSettings.npcTitleSpawnPosition, 0f, 0f);

			Vector2 slopeNormal = Vector2.up;
			// Ground height replaces the zero y; slopeNormal stays up unless the ground reports
			// otherwise.
			Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(spawnPosition.x, ref spawnPosition.y, ref slopeNormal);

			spawnPosition.y += nextSpawnParams.terrainHeightOffset;
		
			// Generate slope rotation
			Quaternion rotation = Quaternion.identity;
		
			if (nextSpawnParams.matchSlopeRotation)
			{
				rotation = GeometryUtils.QuaternionFromUp(slopeNormal);
			}
			
			// Spawn!
			SpawnManager.GetInstance(SpawnLayer.NPCs).ManualSpawn(nextSpawnParams, spawnPosition, rotation, SpawnManager.SpawnFlags.IgnoreDistance);

			// Reset timer
			m_titleSpawnTimer = spawnSettings.npcTitleSpawnDelay.GetRandomValue();
		}

		/// <summary>
		/// Order matters: references must be added before EndReferenceScope, so the bundles stay
		/// loaded past the scope.
		/// </summary>
		private void OnInstantiated()
	    {
			// Setup lighting
			BundleManager.Instance.AddReference(assetSettings.environmentBundles, this);

			foreach (string itemSetName in assetSettings.actorItemSetNames)
			{
				ItemManager.Instance.GetItemSet(itemSetName).AddReference(this);
			}

			// Closes the scope that Load opened under the same name.
			BundleManager.Instance.EndReferenceScope(name);

			// Instantiate SkyDome
			m_instances.Add(TransformUtils.Instantiate(environmentSettings.skyDomePrefab, transform).gameObject);

			// Instantiate Other prefabs
			foreach (GameObject otherPrefab in environmentSettings.otherPrefabs)
			{
				TransformUtils.Instantiate(otherPrefab, transform);
			}

			// Setup lightmaps
			if (environmentSettings.lightmaps != null && environmentSettings.lightmaps.Length != 0)
			{
				// Setup lightmap data
				// NOTE: the lightmapSettings object in the scene is changed at a global level, but we don't have a reference to the scene. So I don't think this is a safe way of managing it
				LightmapData[] lightmaps = new LightmapData[environmentSettings.lightmaps.Length];

				for (int index = 0; index < environmentSettings.lightmaps.Length; ++index)
				{
					lightmaps[index] = new LightmapData();
					lightmaps[index].lightmapFar = environmentSettings.lightmaps[index];
				}

				// Each texture becomes the far lightmap only, in single mode; indices must match
				// the renderers' lightmap indices.
				LightmapSettings.lightmapsMode = LightmapsMode.Single;
				LightmapSettings.lightmaps = lightmaps;
			}

			// Start title spawn timer if relevant
			if (spawnSettings.npcTitleSpawnParams.Length > 0)
			{
				m_titleSpawnTimer = spawnSettings.npcTitleSpawnDelay.GetRandomValue();
			}

			// Gravity is first applied here and then every frame in Update, so modifiers added at
			// runtime take effect.
			Physics2D.gravity = new Vector2(0f, environmentSettings.gravity);
			Singleton<PhysicsManager>.Instance.LateralDragMultiplier = environmentSettings.lateralDragMultiplier;

	        GUIScreen.Get<GUIScreen_Title>().Opening += OnTitleScreenOpening;

	        Loaded();
		}
	
		private void OnDestroy()
		{
	        // Unsubscribes from the title screen event to match the subscription in
	        // OnInstantiated.
	        GUIScreen.Get<GUIScreen_Title>().Opening -= OnTitleScreenOpening;

			// Teardown lighting
			BundleManager.Instance.RemoveReference(assetSettings.environmentBundles, this);

			foreach (string itemSetName in assetSettings.actorItemSetNames)
			{
				ItemManager.Instance.GetItemSet(itemSetName).RemoveReference(this);
			}

            // Don't wipe out lightmaps or Unloaded() in the app-quiting process, we get destroyed late and could end up nuking another location's lightmaps
            if (!GameManager.HasApplicationQuit)
            {
                // An empty array clears every global lightmap, not only this location's.
                LightmapSettings.lightmaps = new LightmapData[0];

                Unloaded();
            }
		}

	    private void OnTitleScreenOpening(GUIScreen screen)
	    {
	        m_titleSpawnQueue.Clear();
	    }

		private void Update()
		{
			// Title screen self-populates due to being off-screen
			if (GUIScreen.Get<GUIScreen_Title>().IsOpen)
			{
				UpdateTitleSpawns();
			}

		    // Once the camera passes 10000 units in x, the origin is pulled back, keeping float
		    // precision usable on long runs.
		    if (MainCamera.Instance.transform.position.x > RecentreOriginThresholdDistance)
		    {
		        RecentreOrigin();
		    }

		    // Re-read each frame because the gravity value can be modified through callbacks.
		    Physics2D.gravity = new Vector2(0f, environmentSettings.gravity);
		}

		public static System.Action PreOriginChanged;
        public static System.Action<Vector3> OriginChanged;
        public static System.Action PostOriginChanged;

        public static System.Action Loaded;
        public static System.Action Unloaded;
}
