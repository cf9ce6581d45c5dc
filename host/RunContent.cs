// The start's content for a run, in its plainest form: the skier's body and the forms it takes
// (tumble, piledrive, dead), the stunts, the mission's coin chains, threat, second chance and
// finish sting, the slope's jump, the location's spawns (a mountable NPC, a hazard, a prop and a
// background object), and what the run's pieces of the GUI show of them.
//
// Typed commands it adds:  run (the run's values) | hold KEYCODE FRAMES (a key held down)
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	static partial void BuildRunContent(Location location, GameObject skier)
	{
		// The skier, what it becomes when it crashes or lands hard, and what is left once caught.
		Player_Skier player = skier.GetComponent<Player_Skier>();
		player.category = player.modelCategory = skier.name;
		Body(skier);
		Player_Tumble tumble = PlayerPrefab<Player_Tumble>("skier_tumble", typeof(Actor));
		tumble.GetComponent<Actor>().basePhysics.maxSpeed = 2f;
		tumble.recoverySettings.recoveryTime = 4f;
		tumble.recoverySettings.recoveredPrefab = player;
		Player_Piledrive piledrive = PlayerPrefab<Player_Piledrive>("skier_piledrive", typeof(Actor));
		piledrive.GetComponent<Actor>().basePhysics.maxSpeed = 0f;
		piledrive.recoverySettings.recoveredPrefab = player;
		player.damageSettings.damagedPrefab = tumble;
		player.hardLandingSettings.piledrivePrefab = piledrive;
		location.deadPlayerPrefab = PlayerPrefab<Player_Dead>("skier_dead", typeof(Actor));

		// The slope: a run down to a kicker whose lip throws the skier over a steep landing.
		Spline slope = location.spawnSettings.initialChunkSet.startChunk.prefab;
		typeof(Spline).GetField("m_nodes", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(slope, s_slopeNodes
			.Select(node => new Spline.Node { pos = node, autoTangent = true }).ToArray());

		BuildMission(s_mission);
		BuildSpawns(location);
	}

	static partial void ConfigureRun(GameManager manager)
	{
		// The game's notification piece warns of the threat with the widget named after it.
		GUIPiece_GameNotification notification = GUIPiece.Get<GUIPiece_GameNotification>();
		GameObject widget = Child(notification.gameObject, ThreatName);
		widget.AddComponent<GUIThreatWidget>();
		Fill(widget);
		notification.threatWidgets = new[] { widget.GetComponent<GUIThreatWidget>() };
		// The leaderboard the game-over screen places under its own, once it has shown the score.
		GUIScreen.Get<GUIScreen_GameOver>().leaderboardRef.prefab = Prefab(typeof(GUILeaderboard));
		// The score piece's art a stunt's points need: the sprite of each flame level a stunt scored
		// while burning shows, and the renderers of the combo meter's fill.
		GUIPiece_GameScore score = GUIPiece.Get<GUIPiece_GameScore>();
		score.stuntPrefab.flameLevelSpriteNames = new[] { "flame_red", "flame_yellow", "flame_blue", "flame_superblue" };
		score.comboFillRenderers = Enumerable.Range(0, 3).Select(i =>
		{
			MeshRenderer fill = Child(score.comboTransition.gameObject, "comboFill" + i).AddComponent<MeshRenderer>();
			fill.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			return fill;
		}).ToArray();

		ManagerPrefab<StuntManager>(manager).stunts = new Stunt[]
		{
			Stunt<Stunt_Trick>(s => s.trickDescriptors = new[]
			{
				new Stunt_Trick.TrickDescriptor { directions = Player.TrickDirectionMask.Left | Player.TrickDirectionMask.Right, description = "Spin!", score = 100 },
				new Stunt_Trick.TrickDescriptor { directions = Player.TrickDirectionMask.Up | Player.TrickDirectionMask.Down, description = "Flip!", score = 150 },
			}),
			Stunt<Stunt_Backflip>(s => s.descriptors = new[] { new Stunt_Backflip.BackflipDescriptor(), new Stunt_Backflip.BackflipDescriptor { description = "Double backflip!", score = 600 } }),
			Stunt<Stunt_BreakSnowball>(s => s.snowballDescriptors = new[] { new Stunt_BreakSnowball.SnowballDescriptor() }),
			Stunt<Stunt_BypassMount>(s => s.mountDescriptors = new[] { new Stunt_BypassMount.MountDescriptor() }),
			Stunt<Stunt_Follow>(s => s.leaderDescriptors = new[] { new Stunt_Follow.LeaderDescriptor { makeupDescriptors = new Stunt_Follow.MakeupDescriptor[0], followDescriptors = new[] { new Stunt_Follow.FollowDescriptor() } } }),
			Stunt<Stunt_Glide>(s => s.descriptors = new[] { new Stunt_Glide.GlideDescriptor { category = MountName, glideLevels = Enumerable.Range(0, 4).Select(i => new Stunt_Glide.GlideLevel { minGlideDuration = 0.5f }).ToArray() } }),
			Stunt<Stunt_InteractionPass>(s => s.interactionDescriptors = new[] { new Stunt_InteractionPass.InteractionDescriptor() }),
		};
	}

	const string MountName = "yeti";
	const string ThreatName = "chomper";

	/// <summary>
	/// The slope's nodes: downhill at 2 in 5, a kicker rising 1 in 4, and a landing falling 1 in 1
	/// back to the slope.
	/// </summary>
	static readonly Vector2[] s_slopeNodes =
	{
		new Vector2(0f, 0f), new Vector2(150f, -60f), new Vector2(170f, -55f), new Vector2(172f, -60f),
		new Vector2(222f, -110f), new Vector2(400f, -181f),
	};

	//---------------------------------------------------------------------
	// The mission

	static void BuildMission(Mission mission)
	{
		// Coins along the ground, and a ring of tokens drawn to the skier who rides into it.
		CollectableChain_Line line = Chain<CollectableChain_Line>("coin_line", Pickup<Collectable_Coin>("coin"), 2f, 120f, 1f);
		line.lineCount = 5;
		CollectableChain_Ring ring = Chain<CollectableChain_Ring>("token_ring", Pickup<Collectable_Token>("token"), 1f, 400f, 3f);
		ring.ringRadius = 2;
		ring.ringDivisions = 4;
		Trigger(ring.gameObject, 3f);
		mission.collectableChains.Add(line);
		mission.collectableChains.Add(ring);

		// The threat, set behind the skier as it spawns.
		GameObject chomper = Engine.CreatePrefab(ThreatName);
		chomper.AddComponent<Rigidbody2D>();
		chomper.AddComponent<AudioSource>();
		Chomper threat = chomper.AddComponent<Chomper>();
		threat.category = chomper.name;
		threat.distanceModifiers = new[] { new Chomper.DistanceModifier() };
		Fill(chomper);
		mission.modifiers.Add(ThreatModifier(threat));

		// The second chance: the skier back on its skis, with the threat set behind it again.
		Item_InstantMount secondChance = (Item_InstantMount)Items(typeof(Item_InstantMount), "second_chance")[0];
		secondChance.playerReferenceName = "skier";
		secondChance.cost = 100;
		ThreatModifier(threat).transform.SetParent(secondChance.transform, false);
		mission.secondChanceBoosters.Add(secondChance);

		Sound sting = ScriptableObject.CreateInstance<Sound>();
		sting.name = "sting_finish";
		sting.clip = AudioClip.Create(sting.name, 88200, 1, 44100, false);
		mission.finishStings = new[] { sting };
	}

	static Modifier_Threat ThreatModifier(Threat threat)
	{
		Modifier_Threat modifier = Prefab(typeof(Modifier_Threat)).GetComponent<Modifier_Threat>();
		modifier.prefab = threat;
		return modifier;
	}

	static T Chain<T>(string name, Collectable pickup, float spacing, float separation, float height) where T : CollectableChain
	{
		T chain = (T)Prefab(typeof(T)).GetComponent(typeof(T));
		chain.name = name;
		chain.collectablePrefab = pickup;
		chain.radius = spacing;
		chain.spawnSettings.minSeparation = chain.spawnSettings.maxSeparation = separation;
		chain.spawnSettings.minHeightAboveGround = chain.spawnSettings.maxInitialHeightAboveGround = height;
		return chain;
	}

	static T Pickup<T>(string name) where T : Collectable
	{
		GameObject go = Engine.CreatePrefab(name);
		Trigger(go, 0.5f);
		T pickup = go.AddComponent<T>();
		pickup.category = name;
		Fill(go);
		return pickup;
	}

	//---------------------------------------------------------------------
	// The location's spawns

	static void BuildSpawns(Location location)
	{
		// A yeti slower than the skier: touching it mounts it.
		Player mount = PlayerPrefab<Player>(MountName, typeof(Actor_Skier));
		mount.mountSettings.timeToLive = 10f;
		GameObject npc = Engine.CreatePrefab(MountName + "_npc");
		npc.AddComponent<Actor_Skier>().basePhysics.maxSpeed = 8f;
		Trigger(npc, 1.5f);
		InteractionTrigger trigger = npc.AddComponent<InteractionTrigger>();
		trigger.category = MountName;
		trigger.mountPrefab = mount;
		Fill(npc);
		// The first comes soon after the start, the others far apart.
		SpawnParams npcs = Spawns("npc", npc, 300f, 1200f, 0.5f);
		location.spawnSettings.npcSpawnParams = new[] { npcs };
		location.spawnSettings.initialQueuedSpawns = new[] { new SpawnManager.QueuedSpawn { spawnParams = npcs, distance = 300 } };

		GameObject rock = Engine.CreatePrefab("rock");
		Trigger(rock, 0.5f);
		rock.AddComponent<Hazard>().category = rock.name;
		location.spawnSettings.spawnParams = new[] { Spawns("hazard", rock, 700f, 700f, 0.5f), Spawns("prop", Engine.CreatePrefab("tree"), 40f, 50f, 0f) };

		BackgroundObject mountain = Prefab(typeof(BackgroundObject)).GetComponent<BackgroundObject>();
		mountain.name = "mountain";
		mountain.layer = BackgroundLayer.Far;
		mountain.separation = new FloatRange(100f, 100f);
		mountain.matchTerrainHeight = true;
		mountain.LocalBounds = new Bounds(new Vector3(0f, 20f, 200f), new Vector3(80f, 40f, 20f));
		location.spawnSettings.backgroundObjects = new[] { mountain };
	}

	static SpawnParams Spawns(string category, GameObject prefab, float requiredDistance, float separation, float height)
	{
		SpawnParams spawnParams = ScriptableObject.CreateInstance<SpawnParams>();
		spawnParams.name = spawnParams.category = category;
		spawnParams.prefabs.Add(prefab);
		spawnParams.requiredDistance = requiredDistance;
		spawnParams.separation = new FloatRange(separation, separation);
		spawnParams.terrainHeightOffset = height;
		return spawnParams;
	}

	//---------------------------------------------------------------------
	// Prefabs

	/// <summary>
	/// A player prefab of its own category: its actor, its player and a body that meets triggers.
	/// </summary>
	static T PlayerPrefab<T>(string name, Type actor) where T : Player
	{
		GameObject go = Engine.CreatePrefab(name);
		go.AddComponent(actor);
		T player = go.AddComponent<T>();
		player.category = player.modelCategory = name;
		Body(go);
		Fill(go);
		return player;
	}

	/// <summary>
	/// The body a player touches things with: a kinematic rigidbody (the actor moves it) and a
	/// circle collider.
	/// </summary>
	static void Body(GameObject go)
	{
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		Trigger(go, 0.5f).isTrigger = false;
	}

	static CircleCollider2D Trigger(GameObject go, float radius)
	{
		CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
		collider.radius = radius;
		collider.isTrigger = true;
		return collider;
	}

	static T Stunt<T>(Action<T> setup) where T : Stunt
	{
		T stunt = Prefab(typeof(T)).GetComponent<T>();
		setup(stunt);
		return stunt;
	}

	//---------------------------------------------------------------------
	// Commands

	/// <summary>
	/// run: the run's distance, score, combo and coins (as the HUD counts them), the player's form,
	/// whether it is in the air, its flame, the threat's distance behind it, the time scale, and how
	/// many of the location's spawns are about. hold KEYCODE FRAMES: the key held down that long.
	/// </summary>
	static partial void RunCommand(string verb, string argument, ref bool handled)
	{
		string[] words = argument.Split(' ');
		KeyCode key;
		int frames;
		if (verb == "hold" && words.Length == 2 && Enum.TryParse(words[0], true, out key) && int.TryParse(words[1], out frames))
		{
			Engine.PressKey(key);
			Engine.RunFrames(frames, FrameTime);
			Engine.ReleaseKey(key);
			Engine.Frame(FrameTime);
			handled = true;
		}
		else if (verb == "run")
		{
			Player player = Player.Instance;
			Mission mission = Mission.Instance;
			string[] spawned = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.name).ToArray();
			Console.WriteLine("distance " + (mission ? mission.CurrentDistance : 0) + " score " + (mission ? mission.Score : 0)
				+ " combo " + Singleton<StuntManager>.Instance.Combo + " coins " + GUIPiece.Get<GUIPiece_GameCoinCount>().coinCountText.text
				+ " player " + (player ? player.Category + (player.Actor.OnGround ? " ground" : " air") + " flame " + player.IgnitionLevel : "none")
				+ (player && Threat.Instance ? " threat " + Mathf.RoundToInt(Threat.Instance.transform.position.x - player.transform.position.x) : "")
				+ " time " + Time.timeScale.ToString("0.##")
				+ string.Concat(s_spawnNames.Select(name => " " + name + " " + spawned.Count(n => n == name + "(Clone)"))));
			handled = true;
		}
	}

	static readonly string[] s_spawnNames = { MountName + "_npc", "rock", "tree", "mountain" };
}
