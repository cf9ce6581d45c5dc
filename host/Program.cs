// The start: does Unity's part and no more. It builds the first scene from the game's own classes
// (the GameManager with its manager prefabs, the GUIScreenManager with its screens and pieces, the
// main camera), with blank placeholders for the art and widget references their prefabs would
// hold, points the game's server settings at the stand-in server, and runs the frame loop.
//
//   dotnet run --project host [-- --frames N] [--data DIR] [--server URL]
//
// Then it reads lines from standard input:  press NAME | key KEYCODE | type TEXT | frames N | quit
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	const int PlaceholderDepth = 3;
	const float FrameTime = 1f / 60f;
	const string LocationName = "location_mountain";

	static readonly Assembly s_game = typeof(GameManager).Assembly;
	/// <summary>The stand-in server the start runs in its own process, whose server side the areas may set; null with --server.</summary>
	static StandIn.StandInServer s_standIn;

	public static int Main(string[] args)
	{
		int frames = 600;
		string data = Path.Combine(Path.GetTempPath(), "game-data");
		string server = null;
		for (int i = 0; i < args.Length - 1; i++)
		{
			if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
			else if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--server") server = args[i + 1];
			else Option(args[i], args[i + 1]);
		}

		s_standIn = server == null ? new StandIn.StandInServer() : null;
		Start(data, server ?? s_standIn.BaseUrl, Console.Out);
		Console.WriteLine("server " + (server ?? s_standIn.BaseUrl));
		Engine.RunFrames(frames, FrameTime);

		string line;
		while ((line = ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string argument = words.Length > 1 ? words[1] : string.Empty;
			switch (words[0])
			{
			case "press":
				GameObject target = Find(argument);
				bool pressed = target || Engine.PressButton(argument);
				Console.WriteLine(pressed ? "pressed " + argument : "no active object or button named " + argument);
				if (target) UICamera.Press(target);
				Engine.RunFrames(60, FrameTime);
				break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(argument, true, out key)) { Console.WriteLine("no key " + argument); break; }
				Engine.PressKey(key);
				Engine.Frame(FrameTime);
				Engine.ReleaseKey(key);
				Engine.RunFrames(60, FrameTime);
				break;
			case "type":
				// The text as typed after "type " (spaces kept), then Return.
				string text = line.TrimStart();
				Engine.TypeText((text.Length > 5 ? text.Substring(5) : string.Empty) + "\n");
				Engine.RunFrames(60, FrameTime);
				break;
			case "frames":
				Engine.RunFrames(int.Parse(argument), FrameTime);
				break;
			case "quit":
				Engine.Quit();
				if (s_standIn != null) s_standIn.Dispose();
				return 0;
			default:
				bool handled = false;
				SceneCommand(words[0], argument, ref handled);
				if (!handled) RunCommand(words[0], argument, ref handled);
				if (!handled) OnlineCommand(words[0], argument, ref handled);
				if (!handled) ProgressCommand(words[0], argument, ref handled);
				if (!handled) MatchCommand(words[0], argument, ref handled);
				if (!handled) Console.WriteLine("commands: press NAME | key KEYCODE | type TEXT | frames N | quit");
				break;
			}
		}
		Engine.Quit();
		if (s_standIn != null) s_standIn.Dispose();
		return 0;
	}

	/// <summary>
	/// Builds the first scene on a fresh engine and prints each screen that opens or closes.
	/// </summary>
	public static void Start(string dataPath, string serverUrl, TextWriter log)
	{
		Engine.Reset();
		Directory.CreateDirectory(dataPath);
		Engine.DataPath = dataPath;
		Engine.Platform = RuntimePlatform.Android;
		PlayerPrefs.SetString(OnlineClient.ServerAddressKey, serverUrl);
		PlayerPrefs.SetString(NetClient.ServerAddressKey, serverUrl);
		Uri server = new Uri(serverUrl);
		calroLia.gardeBexRuntime.protocol = server.Scheme + "://";
		calroLia.gardeBexRuntime.gardeBexDomain = server.Authority + "/v1/";

		BuildContent();
		BuildCamera();
		BuildGUI(log);
		BuildGameManager();
	}

	// The start's areas, each in a file of its own beside this one.
	static partial void Option(string name, string value);
	static partial void MatchCommand(string verb, string argument, ref bool handled);
	static partial void SceneCommand(string verb, string argument, ref bool handled);
	static partial void RunCommand(string verb, string argument, ref bool handled);
	static partial void OnlineCommand(string verb, string argument, ref bool handled);
	static partial void ProgressCommand(string verb, string argument, ref bool handled);
	static partial void BuildRunContent(Location location, GameObject skier);
	static partial void ConfigureRun(GameManager manager);
	static partial void BuildProgressContent();
	static partial void BuildScene(GameObject gui);
	static partial void ConfigureProgress(GameManager manager);
	static partial void ConfigurePlatform(GameManager manager);
	static partial void ConfigureMatch(GameManager manager);
	static partial void ConfigureOnline(GameManager manager);
	static partial void ConfigureScene(GameManager manager);

	//---------------------------------------------------------------------
	// Scene

	static readonly Type[] s_managers =
	{
		typeof(SaveGameManager), typeof(SoundManager), typeof(LocManager), typeof(OnlineClient), typeof(OnlineManager),
		typeof(BundleManager), typeof(ItemManager), typeof(RankManager), typeof(MissionManager), typeof(ChallengeManager),
		typeof(StuntManager), typeof(GiftManager), typeof(ScreenshotManager), typeof(TrickShotManager), typeof(TutorialManager),
		typeof(CommentManager), typeof(LeaderboardManager), typeof(ScreenTransitionManager), typeof(TimeSpelraTixager),
		typeof(PowerupManager), typeof(PhysicsManager), typeof(Terrain), typeof(CollectableManager), typeof(BackgroundSpawnManager),
		typeof(NetClient), typeof(NetServer), typeof(NetManager),
	};

	static void BuildGameManager()
	{
		GameObject root = new GameObject("GameManager");
		root.SetActive(false);
		GameManager manager = root.AddComponent<GameManager>();
		manager.platformManagerPrefab = Prefab(typeof(PlatformManager)).GetComponent<PlatformManager>();
		manager.managerPrefabs = s_managers.Select(Prefab).Concat(((SpawnLayer[])Enum.GetValues(typeof(SpawnLayer))).Select(layer =>
		{
			GameObject spawner = Prefab(typeof(SpawnManager));
			spawner.name = "SpawnManager_" + layer;
			spawner.GetComponent<SpawnManager>().layer = layer;
			return spawner;
		})).ToArray();
		ManagerPrefab<MissionManager>(manager).mainMissions.Add(s_mission);
		ManagerPrefab<NetManager>(manager).multiplayerMissions.Add(s_match);
		ManagerPrefab<ItemManager>(manager).itemSets = s_itemSets.Select(name => new ItemSet
		{
			name = name, displayName = name, canEquipItems = s_equipableItemSets.Contains(name), items = s_items.ContainsKey(name) ? s_items[name] : new Item[0],
		}).ToArray();
		ManagerPrefab<SoundManager>(manager).sfxSourceSettings = ((SoundGroup[])Enum.GetValues(typeof(SoundGroup)))
			.Select(group => { AudioSourceSettings settings = ScriptableObject.CreateInstance<AudioSourceSettings>(); settings.soundGroup = group; return settings; }).ToArray();
		ConfigureRun(manager);
		ConfigureProgress(manager);
		ConfigurePlatform(manager);
		ConfigureMatch(manager);
		ConfigureOnline(manager);
		ConfigureScene(manager);
		root.SetActive(true);
	}

	static void BuildCamera()
	{
		GameObject camera = new GameObject("MainCamera");
		camera.SetActive(false);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<MainCamera>();
		Fill(camera);
		camera.SetActive(true);
	}

	/// <summary>
	/// The GUI root: the screen manager with every screen and piece of the game as its children,
	/// woken together as a scene is, with the launcher as the first screen.
	/// </summary>
	static void BuildGUI(TextWriter log)
	{
		GameObject root = new GameObject("GUI");
		root.SetActive(false);
		root.AddComponent<UIRoot>();
		GUIScreenManager manager = root.AddComponent<GUIScreenManager>();
		GameObject uiCamera = Child(root, "UICamera");
		uiCamera.AddComponent<Camera>();
		manager.uiCamera = uiCamera.AddComponent<UICamera>();
		uiCamera.AddComponent<GUICustomInput>();

		foreach (Type type in s_game.GetTypes().Where(t => !t.IsAbstract && (typeof(GUIScreen).IsAssignableFrom(t) || typeof(GUIPiece).IsAssignableFrom(t))))
		{
			GUIScreen screen = Child(root, type.Name).AddComponent(type) as GUIScreen;
			if (screen)
			{
				screen.Opening += s => log.WriteLine("open " + s.name);
				screen.Closing += s => log.WriteLine("close " + s.name);
			}
		}
		Child(root, "Title").AddComponent<GUIPiece>();
		manager.initialScreen = root.GetComponentInChildren<GUIScreen_Launcher>(true);
		Fill(root);
		GUIScreen_Tutorials tutorials = root.GetComponentInChildren<GUIScreen_Tutorials>(true);
		tutorials.maleCostume = s_items["costume"][0];
		tutorials.femaleCostume = s_items["costume"][1];
		tutorials.maleAvatar = s_items["avatar"][0];
		tutorials.femaleAvatar = s_items["avatar"][1];
		tutorials.defaultSkis = s_items["equipment"][0];
		tutorials.defaultSnowboard = s_items["equipment"][1];
		foreach (GUIMap map in root.GetComponentsInChildren<GUIMap>(true))
			map.locations = new[] { new GUIMap.LocationConfig { name = LocationName } };
		BuildScene(root);
		root.SetActive(true);
	}

	/// <summary>
	/// The content no file holds, in its plainest form: one main mission on one location.
	/// </summary>
	static void BuildContent()
	{
		GameObject location = Prefab(typeof(Location));
		location.name = LocationName;
		Location locationComponent = location.GetComponent<Location>();
		TerrainChunkSet chunks = ScriptableObject.CreateInstance<TerrainChunkSet>();
		Spline slope = Prefab(typeof(Spline)).GetComponent<Spline>();
		typeof(Spline).GetField("m_nodes", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(slope, new[]
		{
			new Spline.Node { pos = new Vector2(0f, 0f), autoTangent = true },
			new Spline.Node { pos = new Vector2(100f, -40f), autoTangent = true },
			new Spline.Node { pos = new Vector2(200f, -80f), autoTangent = true },
		});
		chunks.startChunk = new TerrainChunkSet.Chunk { category = "slope", prefab = slope };
		chunks.chunks = new[] { chunks.startChunk };
		locationComponent.spawnSettings.initialChunkSet = chunks;
		Engine.AddResource("Locations/" + location.name, locationComponent);

		s_items["costume"] = Items(typeof(Item_Costume), "costume_male", "costume_female");
		s_items["avatar"] = Items(typeof(Item), "avatar_male", "avatar_female");
		s_items["equipment"] = Items(typeof(Item_Equipment), "skis", "snowboard");

		// The skier both pieces of equipment ride with, and the mount the mission starts on.
		GameObject skier = Engine.CreatePrefab("skier");
		skier.AddComponent<Actor_Skier>();
		skier.AddComponent<Player_Skier>();
		Fill(skier);
		PlayerReference player = ScriptableObject.CreateInstance<PlayerReference>();
		player.name = skier.name;
		player.playerPrefab = skier.GetComponent<Player>();
		Engine.AddResource("Players/" + player.name, player);
		foreach (Item_Equipment equipment in s_items["equipment"])
			equipment.playerReferenceName = player.name;

		StartingMount mount = ScriptableObject.CreateInstance<StartingMount>();
		mount.name = "on_foot";
		mount.useDefaultPlayerNPC = true;
		mount.playerSpawnDelay = 2f;
		Engine.AddResource("StartingMounts/" + mount.name, mount);

		// The main mission, and the match the multiplayer client starts, both on the one slope.
		s_mission = MissionOn(typeof(Mission_Singleplayer), "mission_mountain", mount);
		s_match = MissionOn(typeof(Mission_MultiplayerChallengeAttack), "match_mountain", mount);
		BuildRunContent(locationComponent, skier);
		BuildProgressContent();
	}

	static Mission MissionOn(Type type, string name, StartingMount mount)
	{
		Mission mission = (Mission)Prefab(type).GetComponent(type);
		mission.name = name;
		mission.locationName = LocationName;
		mission.displayName = name.ToUpperInvariant();
		GameObject mountConfig = new GameObject(mount.name);
		mountConfig.transform.SetParent(mission.transform, false);
		MissionStartingMount startingMount = mountConfig.AddComponent<MissionStartingMount>();
		startingMount.startingMountName = mount.name;
		Fill(mountConfig);
		mission.startingMounts.Add(startingMount);
		return mission;
	}

	static readonly Dictionary<string, Item[]> s_items = new Dictionary<string, Item[]>();

	static Item[] Items(Type type, params string[] names)
	{
		return names.Select(name =>
		{
			Item item = (Item)Prefab(type).GetComponent(type);
			item.name = name;
			item.displayName = name.ToUpperInvariant();
			item.iconName = name;
			return item;
		}).ToArray();
	}

	static Mission s_mission;
	static Mission s_match;
	static readonly string[] s_itemSets = { "avatar", "costume", "equipment", "collection", "challenge_star", "booster", "product", "vehicle" };
	static readonly string[] s_equipableItemSets = { "avatar", "costume", "equipment" };

	/// <summary>
	/// The component of the type on the manager prefab that holds one.
	/// </summary>
	static T ManagerPrefab<T>(GameManager manager) where T : Component
	{
		return manager.managerPrefabs.Select(p => p.GetComponent<T>()).First(c => c);
	}

	//---------------------------------------------------------------------
	// Prefabs and placeholders

	/// <summary>
	/// A prefab holding one component of the type, with what its inspector would hold.
	/// </summary>
	public static GameObject Prefab(Type type)
	{
		GameObject prefab = Engine.CreatePrefab(type.Name);
		prefab.AddComponent(type);
		Fill(prefab);
		return prefab;
	}

	/// <summary>
	/// Content a prefab refers to, which no placeholder stands in for.
	/// </summary>
	static readonly Type[] s_content = { typeof(Item), typeof(Player), typeof(Actor), typeof(Location), typeof(Reward), typeof(Challenge), typeof(Modifier), typeof(Threat), typeof(Powerup), typeof(Collectable) };

	/// <summary>
	/// The element prefab each list of the GUI holds: owner.field=element type.
	/// </summary>
	static readonly string[] s_listElements =
	{
		"GUIElement_GameNetPlayerPoints.pointList=GUIElement_CommonToggleSprite", "GUIElement_ShopItemSet.categoryList=GUIElement_ShopItemSetCategory",
		"GUIElement_ShopItemSetCategory.itemList=GUIElement_ShopItem", "GUILeaderboard.entryList=GUIElement_CommonLeaderboardEntry",
		"GUILinkConflictPlayer.accountList=GUIElement_AccountLinkConflictAccount", "GUIPiece_GameChallengeList.list=GUIElement_GameChallenge",
		"GUIPiece_GameNetChallenge.countToggleList=GUIElement_CommonToggleSprite", "GUIPiece_GameNetPoints.playerPointsList=GUIElement_GameNetPlayerPoints",
		"GUIPlayerName.recentNamesList=GUIElement_RecentPlayer", "GUIScreen_GameDead.boosterList=GUIElement_GameBooster",
		"GUIScreen_GameLoad.boosterList=GUIElement_GameBooster", "GUIScreen_GameNetPodium.playerPlacementList=GUIElement_GameNetPodiumPlacement",
		"GUIScreen_HubMainMissions.missionList=GUIElement_ShopItem", "GUIScreen_HubPhotos.photoList=GUIElement_HubPhotoThumbnail",
		"GUIScreen_HubShop.tabList=GUIElement_ShopTab", "GUIScreen_HubShop.itemSetList=GUIElement_ShopItemSet",
		"GUIScreen_HubSupport.categoryList=GUIElement_HubSupportCategory", "GUIScreen_Promo.collectionItemList=GUIElement_Sprite",
		"GUIScreen_Rank.objectiveList=GUIElement_RankUpObjective", "GUIShopItemPedestal.boosterCountList=GUIElement_CommonToggleSprite",
		"GUIShopItemPedestal.statDetailsList=GUIElement_ShopItemStat",
	};

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	/// <summary>
	/// The first active object of the name; "PARENT/NAME" names it under a parent of that name.
	/// </summary>
	static GameObject Find(string name)
	{
		string[] path = name.Split('/');
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == path[path.Length - 1] && g.activeInHierarchy
			&& (path.Length == 1 || (g.transform.parent && g.transform.parent.name == path[0])));
	}

	/// <summary>
	/// Gives the hierarchy's components what a scene or prefab would: empty arrays and lists, the
	/// settings objects of their [Serializable] classes and assets, a child object named after each
	/// field that refers to a game object or a component, and blank art.
	/// </summary>
	static void Fill(GameObject root)
	{
		foreach (Transform transform in root.GetComponentsInChildren<Transform>(true).ToList())
			FillObject(transform.gameObject, 0);
		Engine.FillPlaceholders(root);
	}

	static void FillObject(GameObject go, int depth)
	{
		foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
			FillFields(behaviour, go, depth);
	}

	static void FillFields(object target, GameObject go, int depth)
	{
		if (depth > PlaceholderDepth) return;
		foreach (FieldInfo field in SerializedFields(target.GetType()))
		{
			object value = field.GetValue(target);
			Type type = field.FieldType;
			if (value is UnityEngine.Object ? (bool)(UnityEngine.Object)value : value != null)
			{
				if (!(value is UnityEngine.Object) && type.IsClass && !(value is IEnumerable))
					FillFields(value, go, depth + 1);
				continue;
			}
			if (type == typeof(GameObject) || type == typeof(Transform))
			{
				GameObject child = Child(go, field.Name);
				field.SetValue(target, type == typeof(GameObject) ? (object)child : child.transform);
			}
			else if (typeof(Component).IsAssignableFrom(type) && !s_content.Any(c => c.IsAssignableFrom(type)))
			{
				GameObject child = target is ScriptableObject ? Engine.CreatePrefab(field.Name) : Child(go, field.Name);
				Component component = child.AddComponent(Concrete(type));
				field.SetValue(target, component);
				string element = s_listElements.FirstOrDefault(e => e.StartsWith(target.GetType().Name + "." + field.Name + "="));
				if (element != null)
				{
					((GUIElementList)component).elementPrefab = Prefab(s_game.GetType(element.Split('=')[1])).GetComponent<GUIElement_Base>();
					((GUIElementList)component).maxElementCount = 100;
				}
				FillObject(child, depth + 1);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly == s_game)
			{
				ScriptableObject asset = ScriptableObject.CreateInstance(type);
				asset.name = field.Name;
				field.SetValue(target, asset);
				FillFields(asset, go, depth + 1);
			}
			else if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				object made = Default(type);
				if (made == null) continue;
				field.SetValue(target, made);
				if (!(made is IEnumerable))
					FillFields(made, go, depth + 1);
			}
		}
	}

	/// <summary>
	/// The component a prefab would hold for a field of an abstract engine type.
	/// </summary>
	static Type Concrete(Type type)
	{
		if (type == typeof(Renderer)) return typeof(MeshRenderer);
		if (type == typeof(Collider2D)) return typeof(BoxCollider2D);
		if (type == typeof(Collider)) return typeof(BoxCollider);
		return type;
	}

	static object Default(Type type)
	{
		if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
		if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
			return Activator.CreateInstance(type);
		return null;
	}

	static IEnumerable<FieldInfo> SerializedFields(Type type)
	{
		for (Type t = type; t != null && t.Assembly != typeof(object).Assembly && t.Namespace != "UnityEngine"; t = t.BaseType)
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false))
					yield return field;
	}
}
