using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Builds the world's managers from code, as the game's prefabs and a loaded location would.</summary>
static class World
{
	/// <summary>
	/// Private and static members too, for the managers' internals reached below.
	/// </summary>
	public const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>A new process's start, with no mission, game manager, threat, camera or player left from earlier tests.</summary>
	public static void Reset()
	{
		NewProcess.Reset();
		// These statics survive between tests, so each is cleared for a fresh start.
		Mission.Instance = null;
		GameManager.Instance = null;
		Threat.Instance = null;
		MainCamera.Instance = null;
		PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
		// Each Modifier_List<T> keeps a static list of instances. A modifier left there from an
		// earlier test would stay in force.
		foreach (Type type in new[] { typeof(Modifier_SpawnParamsPreventSpawning), typeof(Modifier_SpawnParamsIgnoreRequiredDistance), typeof(Modifier_SpawnParamsMaxActiveSpawns), typeof(Modifier_SpawnParamsSeparationMultiplier) })
		{
			((IList)typeof(Modifier_List<>).MakeGenericType(type).GetField("s_instances", All).GetValue(null)).Clear();
		}
	}

	/// <summary>Game code threw nothing inside the engine's messages (the engine only logs it).</summary>
	public static void AssertNoErrors()
	{
		// The message lists every exception thrown, not just the first one.
		Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
	}

	/// <summary>The terrain and physics managers; with no location loaded the ground is flat at 0.</summary>
	public static Terrain Managers()
	{
		Terrain terrain = new GameObject("Terrain").AddComponent<Terrain>();
		new GameObject("PhysicsManager").AddComponent<PhysicsManager>();
		return terrain;
	}

	/// <summary>A chunk prefab: a spline through the nodes (auto tangents), with roof splines on children.</summary>
	public static Spline Chunk(string name, Vector2[] nodes, params Vector2[][] roofs)
	{
		GameObject root = Engine.CreatePrefab(name);
		foreach (Vector2[] roof in roofs)
		{
			GameObject child = new GameObject("roof");
			child.transform.SetParent(root.transform, false);
			SetNodes(child.AddComponent<Spline>(), roof);
		}
		Spline spline = root.AddComponent<Spline>();
		SetNodes(spline, nodes);
		return spline;
	}

	static void SetNodes(Spline spline, Vector2[] nodes)
	{
		typeof(Spline).GetField("m_nodes", All).SetValue(spline, Array.ConvertAll(nodes, p => new Spline.Node { pos = p, autoTangent = true }));
	}

	public static TerrainChunkSet.Chunk Entry(string category, Spline prefab, float requiredDistance = 0)
	{
		return new TerrainChunkSet.Chunk { category = category, prefab = prefab, requiredDistance = requiredDistance };
	}

	/// <summary>A location (inactive, as a loaded location's own updates need the GUI) with the settings given, made current.</summary>
	public static Location MakeLocation(Location.SpawnSettings spawnSettings)
	{
		GameObject go = new GameObject("location");
		go.SetActive(false);
		Location location = go.AddComponent<Location>();
		location.environmentSettings = new Location.EnvironmentSettings();
		// A missing spawnParams becomes empty. NPC and cloud spawns are always empty here, so only
		// the given spawns appear.
		spawnSettings.spawnParams = spawnSettings.spawnParams ?? new SpawnParams[0];
		spawnSettings.npcSpawnParams = new SpawnParams[0];
		spawnSettings.cloudSpawnParams = new SpawnParams[0];
		location.spawnSettings = spawnSettings;
		typeof(Location).GetProperty("Instance").SetValue(null, location);
		return location;
	}

	public static TerrainChunkSet ChunkSet(TerrainChunkSet.Chunk start, params TerrainChunkSet.Chunk[] chunks)
	{
		TerrainChunkSet set = ScriptableObject.CreateInstance<TerrainChunkSet>();
		set.startChunk = start;
		set.chunks = chunks;
		return set;
	}

	/// <summary>Loads the location, as Location.Load ends: it is made current and Loaded is raised.</summary>
	public static Location Load(Location.SpawnSettings spawnSettings)
	{
		// Made current before Loaded is raised, so the handlers of Loaded find this location.
		Location location = MakeLocation(spawnSettings);
		Location.Loaded();
		return location;
	}

	/// <summary>Loads a location built of the chunk set.</summary>
	public static void Load(TerrainChunkSet.Chunk start, params TerrainChunkSet.Chunk[] chunks)
	{
		Load(new Location.SpawnSettings { initialChunkSet = ChunkSet(start, chunks) });
	}

	/// <summary>A modifier put in force as the mission (or a challenge) does: an instance under it.</summary>
	public static T Apply<T>(Transform mission, Action<T> setup) where T : Modifier
	{
		T prefab = Engine.CreatePrefab(typeof(T).Name).AddComponent<T>();
		setup(prefab);
		// Only the instance under the mission is in force. The prefab itself is only a template.
		return prefab.Instantiate(mission, true, false);
	}

	/// <summary>The main camera at x (inactive: only its place is read).</summary>
	public static Transform PlaceCamera(float x)
	{
		GameObject go = new GameObject("MainCamera");
		go.SetActive(false);
		MainCamera.Instance = go.AddComponent<MainCamera>();
		go.transform.position = new Vector3(x, 0, 0);
		return go.transform;
	}
}

/// <summary>The slope, the ground under things, spawns, collectables, threats and water.</summary>
public class WorldTests
{
	/// <summary>
	/// The normal of a slope falling 1 in 2: perpendicular to (2, -1), normalised.
	/// </summary>
	static readonly Vector2 SlopeNormal = new Vector2(0.5f, 1).normalized;

	static void AssertGround(float x, float expectedY, bool inBounds)
	{
		float y = 0;
		Vector2 normal = Vector2.zero;
		// Returns whether x is in bounds. The height and normal are filled even when it is not.
		Assert.Equal(inBounds, Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(x, ref y, ref normal));
		Assert.Equal(expectedY, y, 2);
		Assert.Equal(SlopeNormal.x, normal.x, 2);
		Assert.Equal(SlopeNormal.y, normal.y, 2);
	}

	/// <summary>Where the active instances of the prefab under root are, as "x,y", left to right.</summary>
	static string[] Positions(Component root, string name)
	{
		// Instances carry the prefab name plus a suffix such as "(Clone)", so names are matched by
		// prefix.
		Transform[] found = Array.FindAll(root.GetComponentsInChildren<Transform>(), t => t.name.StartsWith(name));
		Array.Sort(found, (a, b) => a.position.x.CompareTo(b.position.x));
		return Array.ConvertAll(found, t => t.position.x.ToString("0.#") + "," + t.position.y.ToString("0.#"));
	}

	static SpawnParams Params(string category, float separation, params GameObject[] prefabs)
	{
		SpawnParams spawnParams = ScriptableObject.CreateInstance<SpawnParams>();
		spawnParams.category = category;
		spawnParams.prefabs = new List<GameObject>(prefabs);
		// A range with min equal to max gives exact spacing. The offset puts a spawn 1 above the
		// ground, so x 100 on y -50 gives -49.
		spawnParams.separation = new FloatRange(separation, separation);
		spawnParams.terrainHeightOffset = 1;
		return spawnParams;
	}

	static SpawnManager Spawner()
	{
		GameObject go = new GameObject("SpawnManager");
		go.SetActive(false);
		SpawnManager spawner = go.AddComponent<SpawnManager>();
		// The layer is set while inactive, so the manager registers under Game when it is enabled.
		spawner.layer = SpawnLayer.Game;
		go.SetActive(true);
		return spawner;
	}

	/// <summary>A straight slope falling 1 in 2 through the origin, laid as the start chunk.</summary>
	static TerrainChunkSet.Chunk Slope()
	{
		// y = -x / 2, from (-100, 50) to (1000, -500).
		return World.Entry("start", World.Chunk("start", new[] { new Vector2(-100, 50), new Vector2(1000, -500) }));
	}

	[Fact]
	public void TerrainLaysTheChunkSetEndToStartAndExtrapolatesPastIt()
	{
		World.Reset();
		Terrain terrain = World.Managers();
		terrain.maxChunksPerUpdate = 10;
		// Each chunk is shifted so its start meets the previous end. The start chunk covers 0..100
		// (0 to -50), and each slope chunk then falls a further 50 per 100.
		World.Load(World.Entry("start", World.Chunk("start", new[] { new Vector2(0, 0), new Vector2(100, -50) })),
			World.Entry("slope", World.Chunk("slope", new[] { new Vector2(10, 5), new Vector2(110, -45) })),
			World.Entry("cliff", World.Chunk("cliff", new[] { new Vector2(0, 0), new Vector2(100, -100) }), 1e6f));

		// Laid chunks reach 400. Past the end and before the start, the height carries on the
		// slope: 500 gives -250, -20 gives 10, both out of bounds.
		Assert.Equal(-25f, terrain.GetExtrapolatedHeight(50), 2);
		Assert.Equal(-125f, terrain.GetExtrapolatedHeight(250), 2);
		Assert.Equal(-195f, terrain.GetExtrapolatedHeight(390), 2);
		Assert.True(terrain.IsPositionInBounds(400));
		Assert.False(terrain.IsPositionInBounds(401));
		Assert.False(terrain.IsPositionInBounds(-1));
		AssertGround(250, -125, true);
		AssertGround(500, -250, false);
		AssertGround(-20, 10, false);
		World.AssertNoErrors();
	}

	[Fact]
	public void TerrainChunkModifiersChangeWhichChunksAreLaid()
	{
		World.Reset();
		Terrain terrain = World.Managers();
		terrain.maxChunksPerUpdate = 10;
		Transform mission = new GameObject("mission").transform;
		// A multiplier of 0 removes slope chunks. ignoreRequiredDistance lets the cliffs in
		// despite their 1e6.
		World.Apply<Modifier_TerrainChunk>(mission, m => { m.chunkCategories = new[] { "slope" }; m.occurancesMultiplier = 0; });
		Modifier_TerrainChunk cliffs = World.Apply<Modifier_TerrainChunk>(mission, m => { m.chunkCategories = new[] { "cliff" }; m.ignoreRequiredDistance = true; });
		World.Load(World.Entry("start", World.Chunk("start", new[] { new Vector2(0, 0), new Vector2(100, -50) })),
			World.Entry("slope", World.Chunk("slope", new[] { new Vector2(0, 0), new Vector2(100, -50) })),
			World.Entry("cliff", World.Chunk("cliff", new[] { new Vector2(0, 0), new Vector2(100, -100) }), 1e6f));

		// Only cliffs, despite their distance.
		Assert.Equal(-100f, terrain.GetExtrapolatedHeight(150), 2);
		// Start to -50 at 100, then cliffs falling 100 each: -150 at 200, -350 at 400.
		Assert.Equal(-350f, terrain.GetExtrapolatedHeight(400), 2);

		// Without the second modifier nothing may be laid yet, so the nearest chunk is.
		cliffs.gameObject.SetActive(false);
		World.PlaceCamera(300);
		Engine.Frame();
		// The chunks laid past 400 fall 50 per 100: -375 at 450, -450 at 600.
		Assert.Equal(-375f, terrain.GetExtrapolatedHeight(450), 2);
		Assert.Equal(-450f, terrain.GetExtrapolatedHeight(600), 2);
		World.AssertNoErrors();
	}

	[Fact]
	public void GroundUnderAPointIsTheHighestSurfaceBelowIt()
	{
		World.Reset();
		World.Managers();
		// A flat floor at 0 across 0..100, and a roof at 20 across 20..80 only.
		World.Load(World.Entry("start", World.Chunk("start", new[] { new Vector2(0, 0), new Vector2(100, 0) }, new[] { new Vector2(20, 20), new Vector2(80, 20) })));
		PhysicsManager physics = Singleton<PhysicsManager>.Instance;
		float Ground(float x, float y)
		{
			float height = float.NaN;
			Vector2 normal = Vector2.zero;
			Assert.True(physics.GetGroundHeightAndNormal(new Vector2(x, y), ref height, ref normal));
			return height;
		}
		float ceiling;

		Assert.Equal(0f, Ground(50, 10), 3);
		Assert.Equal(20f, Ground(50, 25), 3);
		// Below the floor it still reports the floor. At x 10, outside the roof's span, the floor
		// is all there is.
		Assert.Equal(0f, Ground(50, -5), 3);
		Assert.Equal(0f, Ground(10, 25), 3);
		// Between floor and roof is cave. Above the roof is above the cave.
		Assert.True(physics.IsPointInCave(new Vector3(50, 10, 0)));
		Assert.True(physics.GetCeilingHeight(new Vector2(50, 10), out ceiling));
		Assert.Equal(20f, ceiling, 3);
		Assert.False(physics.IsPointInCave(new Vector3(50, 25, 0)));
		Assert.True(physics.IsPointAboveCave(new Vector3(50, 25, 0)));
		Assert.False(physics.IsPointInCave(new Vector3(10, 10, 0)));
		World.AssertNoErrors();
	}

	[Fact]
	public void LocationSpawnsComeOnTheGroundAtTheirDistanceAndSeparation()
	{
		World.Reset();
		World.Managers();
		SpawnManager spawner = Spawner();
		SpawnParams trees = Params("tree", 100, Engine.CreatePrefab("tree"));
		SpawnParams sign = Params("sign", 100, Engine.CreatePrefab("sign"));
		Transform camera = World.PlaceCamera(0);
		World.Load(new Location.SpawnSettings
		{
			initialChunkSet = World.ChunkSet(Slope()),
			spawnParams = new[] { trees },
			initialQueuedSpawns = new[] { new SpawnManager.QueuedSpawn { spawnParams = sign, distance = 250 } },
		});

		Engine.Frame();
		Assert.Equal(new[] { "100,-49" }, Positions(spawner, "tree"));
		Assert.Empty(Positions(spawner, "sign"));

		camera.position = new Vector3(200, 0, 0);
		Engine.Frame();
		Assert.Equal(new[] { "100,-49", "200,-99", "300,-149" }, Positions(spawner, "tree"));
		Assert.Equal(new[] { "250,-124" }, Positions(spawner, "sign"));
		Transform signInstance = Array.Find(spawner.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("sign"));
		Assert.Equal(SlopeNormal.x, signInstance.up.x, 3);
		World.AssertNoErrors();
	}

	[Fact]
	public void OriginShiftMovesGroundAndSpawnsTogether()
	{
		World.Reset();
		Terrain terrain = World.Managers();
		SpawnManager spawner = Spawner();
		Transform camera = World.PlaceCamera(0);
		Location location = World.Load(new Location.SpawnSettings { initialChunkSet = World.ChunkSet(Slope()), spawnParams = new[] { Params("tree", 100, Engine.CreatePrefab("tree")) } });
		// The camera is off whole units on purpose, so the recentre's rounding shows: 300.4 and
		// 3.6 give an offset of (-300, -4).
		camera.position = new Vector3(300.4f, 3.6f, 0);
		Engine.Frame();

		location.RecentreOrigin();
		Assert.Equal(new Vector2(-300, -4), location.AccumulatedOriginOffset);
		// Trees at 100..400 (y -49..-199) move by (-300, -4).
		Assert.Equal(new[] { "-200,-53", "-100,-103", "0,-153", "100,-203" }, Positions(spawner, "tree"));
		// Old x 300 had height -150; less 4 gives -154. Old x 500 gives -250 - 4 = -254.
		Assert.Equal(-154f, terrain.GetExtrapolatedHeight(0), 2);
		AssertGround(200, -254, true);
		// 800 here is 1100 before the shift, past the chunk's end at 1000.
		Assert.False(terrain.IsPositionInBounds(800));

		// The camera moves with the world: the next tree keeps its spacing, those 100 behind it go.
		camera.position = new Vector3(100.4f, -0.4f, 0);
		Engine.Frame();
		// 100 is the old tree at 400. 200 is the next, 100 on.
		Assert.Equal(new[] { "100,-203", "200,-253" }, Positions(spawner, "tree"));
		World.AssertNoErrors();
	}

	[Fact]
	public void SpawnsKeepToDistanceAndLimitUnlessFlagsOrModifiersSay()
	{
		World.Reset();
		World.Managers();
		Spawner();
		SpawnParams rocks = Params("rock", 100, Engine.CreatePrefab("rock"));
		// Rocks need 100 of distance before they may spawn, and at most 2 may be active at once.
		rocks.requiredDistance = 100;
		rocks.maxActiveSpawns = 2;
		SpawnParams trees = Params("tree", 100, Engine.CreatePrefab("tree"));
		World.PlaceCamera(200);
		World.Load(new Location.SpawnSettings { initialChunkSet = World.ChunkSet(Slope()), spawnParams = new[] { trees } });
		SpawnManager spawner = SpawnManager.GetInstance(SpawnLayer.Game);
		Transform mission = new GameObject("mission").transform;
		GameObject Rock(float x, SpawnManager.SpawnFlags flags = SpawnManager.SpawnFlags.None)
		{
			return spawner.ManualSpawn(rocks, new Vector3(x, 0, 0), Quaternion.identity, flags);
		}

		// 50 is short of the required 100. The flag lets it through.
		Assert.Null(Rock(50));
		GameObject first = Rock(50, SpawnManager.SpawnFlags.IgnoreDistance);
		Assert.NotNull(first);
		Assert.NotNull(Rock(150));
		// 50 and 150 are active, so a third waits unless the limit is ignored.
		Assert.Null(Rock(160));
		Assert.NotNull(Rock(160, SpawnManager.SpawnFlags.IgnoreSpawnLimit));
		Pool.Despawn(first);
		// Despawning the first leaves 150 and 160 active, still at the limit.
		Assert.Null(Rock(170));

		World.Apply<Modifier_SpawnParamsMaxActiveSpawns>(mission, m => m.category = "rock");
		Assert.NotNull(Rock(170));
		Assert.NotNull(Rock(180));
		// Under the modifier's defaults, 170 and 180 fit, and a fifth active rock (190) is
		// refused.
		Assert.Null(Rock(190));
		World.Apply<Modifier_SpawnParamsIgnoreRequiredDistance>(mission, m => m.category = "rock");
		Assert.NotNull(Rock(50, SpawnManager.SpawnFlags.IgnoreSpawnLimit));
		World.Apply<Modifier_SpawnParamsPreventSpawning>(mission, m => m.category = "rock");
		// Prevent spawning wins over both flags.
		Assert.Null(Rock(200, SpawnManager.SpawnFlags.IgnoreDistance | SpawnManager.SpawnFlags.IgnoreSpawnLimit));

		// Trees laid from the start, twice as far apart.
		World.Apply<Modifier_SpawnParamsSeparationMultiplier>(mission, m => { m.category = "tree"; m.spawnLayer = SpawnLayer.Game; });
		Engine.Frame();
		// Separation 200 from the camera at 200 gives one tree at 200, on the ground at -100, plus
		// 1.
		Assert.Equal(new[] { "200,-99" }, Positions(spawner, "tree"));
		World.AssertNoErrors();
	}

	[Fact]
	public void CollectedChainCountsItsCoinsForTheMissionAndIgnitesThePlayer()
	{
		World.Reset();
		World.Managers();
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "world-" + Guid.NewGuid().ToString("N"));
		// The manager is disabled so its own updates stay out of the way. The coin totals are
		// still read through it.
		new GameObject("SaveGameManager").AddComponent<SaveGameManager>().enabled = false;
		GameObject hud = new GameObject("coin count");
		hud.SetActive(false);
		GUIPiece_GameCoinCount coinCount = hud.AddComponent<GUIPiece_GameCoinCount>();
		// FillPlaceholders supplies the piece's text field before activation, where the piece may
		// read it.
		Engine.FillPlaceholders(hud);
		hud.SetActive(true);
		new GameObject("CollectableManager").AddComponent<CollectableManager>();
		World.PlaceCamera(0);
		World.Load(new Location.SpawnSettings());
		GameObject coin = Engine.CreatePrefab("coin");
		coin.AddComponent<CircleCollider2D>().isTrigger = true;
		CollectableChain_Line line = Engine.CreatePrefab("line").AddComponent<CollectableChain_Line>();
		line.collectablePrefab = coin.AddComponent<Collectable_Coin>();
		line.lineCount = 3;
		line.radius = 2;
		line.chainSettings = new CollectableChain.ChainSettings();
		line.spawnSettings = new CollectableChain.SpawnSettings { minSeparation = 50, maxSeparation = 50, minHeightAboveGround = 2, maxInitialHeightAboveGround = 2 };
		Mission mission = Engine.CreatePrefab("mission").AddComponent<Mission_Singleplayer>();
		mission.collectableChains = new List<CollectableChain> { line };
		Mission.Instance = mission;
		// As the mission does when it loads and starts.
		Singleton<CollectableManager>.Instance.AddChainPrefabs(mission.collectableChains);
		// The mission's private handler is subscribed by reflection, as the mission does when it
		// starts.
		Collectable_Coin.Collected += (Action<Collectable_Coin>)typeof(Mission).GetMethod("OnCoinCollected", World.All).CreateDelegate(typeof(Action<Collectable_Coin>), mission);
		int committed = 0;
		Mission.CoinsCommitted += count => committed = count;
		int coins = SaveGameManager.Coins;
		GameObject skier = Engine.CreatePrefab("skier");
		skier.AddComponent<CircleCollider2D>();
		skier.AddComponent<Rigidbody2D>().isKinematic = true;
		skier.AddComponent<Actor>().basePhysics.gravityScale = 0;
		Player player = PlayerManager.SpawnPlayer(skier.AddComponent<Player>(), PlayerManager.PlayerType.Human_Local, new Vector3(0, 2, 0), Quaternion.identity);

		Engine.Frame();
		// Separation 50 puts the first coin at 50. Radius 2 spaces the three 2 apart, 2 above the
		// flat ground.
		Assert.Equal(new[] { "50,2", "52,2", "54,2" }, Positions(Singleton<CollectableManager>.Instance, "coin"));
		foreach (float x in new[] { 50f, 52f, 54f })
		{
			// One frame on each coin, so each pickup is handled in its own frame.
			player.transform.position = new Vector3(x, 2, 0);
			Engine.Frame();
		}

		// Each coin counts CoinMultiplier times.
		int gained = 3 * Item_CoinDoubler.CoinMultiplier;
		Assert.Equal((coins + gained).ToString("N0"), coinCount.coinCountText.text);
		Assert.Equal(FlamePowerup.Level.Yellow, player.IgnitionLevel);
		mission.CommitCoinsAndTokens();
		Assert.Equal(gained, committed);
		// The save gains the coins only at commit, and by the same amount the HUD showed.
		Assert.Equal(coins + gained, SaveGameManager.Coins);
		World.AssertNoErrors();
	}

	static CollectableChain_Line Line(string collectable, int count, float radius, CollectableChain.SpawnSettings spawnSettings)
	{
		GameObject prefab = Engine.CreatePrefab(collectable);
		prefab.AddComponent<CircleCollider2D>().isTrigger = true;
		CollectableChain_Line line = Engine.CreatePrefab("chain of " + collectable).AddComponent<CollectableChain_Line>();
		line.collectablePrefab = prefab.AddComponent<Collectable_Coin>();
		line.lineCount = count;
		line.radius = radius;
		line.chainSettings = new CollectableChain.ChainSettings();
		line.spawnSettings = spawnSettings;
		return line;
	}

	[Fact]
	public void ChainsSkipClearRegionsAndLaunchChainsFollowTheFlight()
	{
		World.Reset();
		World.Managers();
		CollectableManager collectables = new GameObject("CollectableManager").AddComponent<CollectableManager>();
		Transform camera = World.PlaceCamera(0);
		World.Load(new Location.SpawnSettings());
		collectables.AddChainPrefabs(new List<CollectableChain>
		{
			Line("coin", 3, 2, new CollectableChain.SpawnSettings { minSeparation = 50, maxSeparation = 50, minHeightAboveGround = 2, maxInitialHeightAboveGround = 2 }),
			Line("gem", 3, 5, new CollectableChain.SpawnSettings { minDistanceAfterLaunch = 10, maxDistanceAfterLaunch = 10 }),
		});
		GameObject region = new GameObject("clear");
		region.SetActive(false);
		region.transform.position = new Vector3(105, 0, 0);
		// Centred at 105 and 130 wide, the region spans 40..170.
		region.AddComponent<CollectableClearRegion>().size = new Vector2(130, 100);
		region.SetActive(true);

		// Due at 50, in the region (to 170): laid past its end once the camera is near.
		Engine.Frame();
		Assert.Empty(Positions(collectables, "coin"));
		camera.position = new Vector3(20, 0, 0);
		Engine.Frame();
		camera.position = new Vector3(40, 0, 0);
		Engine.Frame();
		string[] coins = Positions(collectables, "coin");
		Assert.Equal(3, coins.Length);
		// The coins are laid past the region's end at 170, within the 10 that follows.
		Assert.InRange(float.Parse(coins[0].Split(',')[0]), 170f, 180f);

		// Leaving the ground: gems along the flight under gravity alone, from 10 ahead, 5 apart.
		Physics2D.gravity = new Vector2(0, -20);
		GameObject skier = Engine.CreatePrefab("skier");
		skier.AddComponent<Actor>();
		Player player = PlayerManager.SpawnPlayer(skier.AddComponent<Player>(), PlayerManager.PlayerType.Human_Local, new Vector3(200, 0.5f, 0), Quaternion.identity);
		Engine.Frame();
		Vector3 from = Vector3.zero;
		Vector2 velocity = Vector2.zero;
		Player.LeftGround += p => { from = p.transform.position; velocity = p.Actor.Velocity; };
		player.Actor.Velocity = new Vector2(20, 10);
		Engine.Frame();

		Assert.NotEqual(Vector2.zero, velocity);
		// A ballistic path from take-off: t = dx / vx, y = y0 + vy t - 10 t², half of gravity 20.
		string[] path = Array.ConvertAll(new[] { 10f, 15f, 20f }, dx =>
		{
			float t = dx / velocity.x;
			return (from.x + dx).ToString("0.#") + "," + (from.y + velocity.y * t - 10 * t * t).ToString("0.#");
		});
		Assert.Equal(path, Positions(collectables, "gem"));
		World.AssertNoErrors();
	}

	[Fact]
	public void ThreatSetBehindThePlayerMeasuresFromItsEdgeAndCatchesInItsCore()
	{
		World.Reset();
		World.Managers();
		World.Load(Slope());
		GameObject gameManager = new GameObject("GameManager");
		gameManager.SetActive(false);
		GameManager.Instance = gameManager.AddComponent<GameManager>();
		Mission.Instance = Engine.CreatePrefab("mission").AddComponent<Mission_Singleplayer>();
		GameObject chomperPrefab = Engine.CreatePrefab("chomper");
		chomperPrefab.AddComponent<Rigidbody2D>();
		Chomper chomper = chomperPrefab.AddComponent<Chomper>();
		chomper.radius = 3;
		chomper.coreRatio = 0.5f;
		chomper.height = 6;
		GameObject skier = Engine.CreatePrefab("skier");
		skier.AddComponent<Actor>();
		Player player = PlayerManager.SpawnPlayer(skier.AddComponent<Player>(), PlayerManager.PlayerType.Human_Local, new Vector3(100, -49.5f, 0), Quaternion.identity);
		Transform mission = new GameObject("mission").transform;
		World.Apply<Modifier_PlayerEscapeBoost>(mission, m => { m.threatDistance = new FloatRange(10, 30); m.maxSpeedToAdd = 10; });

		// The threat goes under the game manager, which is inactive here: only its place and shape are tried, not its chase.
		World.Apply<Modifier_Threat>(mission, m => { m.prefab = chomper; m.startDistance = -20; });
		Threat threat = Threat.Instance;
		Assert.Equal("chomper(Clone)", threat.name);
		// startDistance -20 is 20 behind the player at 100. The slope at 80 is -40.
		Assert.Equal(80f, threat.transform.position.x, 3);
		Assert.Equal(-40f, threat.transform.position.y, 3);
		// Distance is measured from the threat's edge: centre distance less radius 3.
		Assert.Equal(Vector3.Distance(threat.transform.position, player.transform.position) - 3, threat.GetDistanceToPoint(player.transform.position), 3);
		Engine.Frame();
		// The boost is full (10) at threat distance 10 and none at 30, on top of the base 30.
		float ratio = 1 - Mathf.InverseLerp(10, 30, threat.GetDistanceToPoint(player.transform.position));
		Assert.Equal(30 + ratio * 10, (float)player.Actor.basePhysics.maxSpeed, 3);

		Vector3 centre = threat.transform.position;
		// The core reaches 1.5 (radius 3 × 0.5) to the sides and above, and the height 6 below the
		// centre.
		Assert.True(threat.Contains(centre + new Vector3(1.4f, 1.4f, 0)));
		Assert.True(threat.Contains(centre + new Vector3(-1.4f, -5.9f, 0)));
		Assert.False(threat.Contains(centre + new Vector3(1.6f, 0, 0)));
		Assert.False(threat.Contains(centre + new Vector3(0, 1.6f, 0)));
		Assert.False(threat.Contains(centre + new Vector3(0, -6.1f, 0)));
		World.AssertNoErrors();
	}

	[Fact]
	public void OceanSurfaceRollsWithItsWavesAndHoldsActorsUp()
	{
		World.Reset();
		World.Managers();
		GameObject water = new GameObject("ocean");
		water.transform.position = new Vector3(0, 10, 0);
		Ocean ocean = water.AddComponent<Ocean>();
		ocean.width = 100;
		ocean.waves = new[] { new Ocean.Wave { amplitude = 1, wavelength = 20, speed = 5 } };
		float height = 0;
		Vector2 normal = Vector2.zero;

		Assert.True(ocean.GetHeightAndNormal(5, ref height, ref normal));
		// At time 0, x 5 is a quarter wavelength in: a crest, 10 + 1, flat.
		Assert.Equal(11f, height, 3);
		Assert.Equal(0f, normal.x, 3);
		// Outside the 100 width, centred on 0, it returns false but still gives the height.
		Assert.False(ocean.GetHeightAndNormal(51, ref height, ref normal));
		Assert.Equal(11f, height, 3);

		Physics2D.gravity = new Vector2(0, -50);
		Actor actor = new GameObject("actor").AddComponent<Actor>();
		actor.transform.position = new Vector3(5, 5, 0);
		Engine.Frame(0.02f);
		Assert.True(actor.InWater);
		Assert.True(actor.LastWaterDepth > 4);
		Engine.RunFrames(49, 0.02f);
		Assert.True(ocean.GetHeightAndNormal(5, ref height, ref normal));
		// After 1 s (50 frames of 0.02) the wave has moved 5, so x 5 sits at mid-height 10 on
		// slope 2π/20 = π/10.
		Assert.Equal(10f, height, 3);
		Vector2 slope = new Vector2(-Mathf.PI / 10, 1).normalized;
		Assert.Equal(slope.x, normal.x, 3);
		Assert.Equal(slope.y, normal.y, 3);
		// Afloat: buoyancy times the share under water (full at a body height, 1) balances gravity at 50 / 80 under.
		Engine.RunFrames(250, 0.02f);
		Assert.True(actor.InWater);
		Assert.Equal(0.625f, actor.LastWaterDepth, 1);
		World.AssertNoErrors();
	}
}
