// The start's scene: what Unity's scene would hold beyond one object a screen or piece: the world
// hub with its objects, the pieces each screen shows, and the buttons as the screens' prefabs hold
// them (the components their code looks up, the toggles it reads as switches).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// The hub screens a hub object opens, with the background each shows and the object's name.
	/// </summary>
	static readonly (Type screen, string background, string name)[] s_hubObjects =
	{
		(typeof(GUIScreen_HubMainMissions), "map", "mapObject"),
		(typeof(GUIScreen_HubShop), "shop", "shopObject"),
		(typeof(GUIScreen_HubPhotos), "photos", "photosObject"),
		(typeof(GUIScreen_HubNews), "news", "newsObject"),
	};

	/// <summary>
	/// The pieces each screen shows while it is open: screen type, then its pieces' types.
	/// </summary>
	static readonly Type[][] s_screenPieces =
	{
		new[] { typeof(GUIScreen_Hub), typeof(GUIPiece_Hub), typeof(GUIPiece_HubCoinCount), typeof(GUIPiece_HubTokenCount) },
		new[] { typeof(GUIScreen_HubMainMissions), typeof(GUIPiece_CommonBackButton), typeof(GUIPiece_HubCoinCount) },
		new[] { typeof(GUIScreen_HubShop), typeof(GUIPiece_HubScreenTitle), typeof(GUIPiece_HubCoinCount), typeof(GUIPiece_HubTokenCount) },
		new[] { typeof(GUIScreen_HubPhotos), typeof(GUIPiece_HubScreenTitle) },
		new[] { typeof(GUIScreen_HubNews), typeof(GUIPiece_HubCoinCount) },
		new[] { typeof(GUIScreen_HubGift), typeof(GUIPiece_HubCoinCount) },
		new[] { typeof(GUIScreen_HubSupport), typeof(GUIPiece_CommonBackButton) },
	};

	static partial void BuildScene(GameObject gui)
	{
		BuildWorldHub(gui);
		foreach (Type[] screen in s_screenPieces)
			Get<GUIScreen>(gui, screen[0]).pieces = screen.Skip(1).Select(piece => Get<GUIPiece>(gui, piece)).ToArray();

		// A transition a screen or piece holds in a field is one its code shows when its turn comes
		// (those few it never shows show with their owner).
		foreach (MonoBehaviour owner in gui.GetComponentsInChildren<MonoBehaviour>(true))
			foreach (FieldInfo field in SerializedFields(owner.GetType()).Where(f => !s_autoShownTransitions.Contains(f.Name)))
				foreach (GUITransition transition in Transitions(field.GetValue(owner)))
					transition.autoShow = false;

		// The shop's tabs, one for each item set the intro offers.
		Get<GUIScreen_HubShop>(gui).tabs = new[] { "costume", "equipment" }
			.Select(set => new GUIScreen_HubShop.Tab { iconName = set, itemSetNames = new[] { set } }).ToArray();

		// The back buttons: the common piece's, the hub title's close button, and those the hub
		// and the gift screen show under their back button transitions.
		GUIPiece_CommonBackButton back = Get<GUIPiece_CommonBackButton>(gui);
		back.button = ReplaceButton<GUIButton_Back>(back.button);
		back.button.gameObject.name = "backButton";
		Get<GUIPiece_HubScreenTitle>(gui).closeButtonObject.AddComponent<GUIButton_Back>();
		Fill(Child(Get<GUIScreen_Hub>(gui).backButtonTransition.gameObject, "backButton").AddComponent<GUIButton_Back>().gameObject);
		Fill(Child(Get<GUIScreen_HubGift>(gui).backButtonTransition.gameObject, "backButton").AddComponent<GUIButton_Back>().gameObject);
	}

	/// <summary>
	/// The managers' part of the scene: the intro's tutorial pages, and the item sets the hub's shop
	/// preview draws from.
	/// </summary>
	static partial void ConfigureScene(GameManager manager)
	{
		ItemManager items = manager.managerPrefabs.First(p => p.GetComponent<ItemManager>()).GetComponent<ItemManager>();
		items.itemSets = items.itemSets.Concat(new[] { "vehicle", "booster" }.Where(name => !items.itemSets.Any(set => set.name == name))
			.Select(name => new ItemSet { name = name, displayName = name, items = new Item[0] })).ToArray();
	}

	/// <summary>
	/// The transitions held in fields that no code shows: they show with the screen or piece.
	/// </summary>
	static readonly string[] s_autoShownTransitions = { "descriptionTransition", "lastScoreTransition", "giftWindowTransition" };

	static System.Collections.Generic.IEnumerable<GUITransition> Transitions(object value)
	{
		if (value is GUITransition transition && transition)
			return new[] { transition };
		return value is GUITransition[] transitions ? transitions.Where(t => t) : Enumerable.Empty<GUITransition>();
	}

	static T Get<T>(GameObject gui, Type type = null) where T : Component
	{
		return (T)gui.GetComponentInChildren(type ?? typeof(T), true);
	}

	/// <summary>
	/// Puts a button of the given kind in place of the plain one a placeholder holds.
	/// </summary>
	static T ReplaceButton<T>(GUIButton button) where T : GUIButton
	{
		GameObject go = button.gameObject;
		UnityEngine.Object.DestroyImmediate(button);
		T replacement = go.AddComponent<T>();
		Fill(go);
		return replacement;
	}

	/// <summary>
	/// The world hub: its button on the title, its root with an object for each hub screen, and
	/// the anchor it stands at in the location, at the mission's start.
	/// </summary>
	static void BuildWorldHub(GameObject gui)
	{
		GameObject go = Child(gui, "GUIWorldHub");
		GUIWorldHub hub = go.AddComponent<GUIWorldHub>();
		hub.hubButton = Child(go, "hubButton");
		hub.hubButton.AddComponent<GUIButton_WorldHub>();
		hub.root = Child(go, "root").transform;
		hub.giftButton = HubObject(gui, hub.root, "giftButton", typeof(GUIScreen_HubGift), "gift");
		foreach (var hubObject in s_hubObjects)
			HubObject(gui, hub.root, hubObject.name, hubObject.screen, hubObject.background);
		Fill(go);

		// The backgrounds the hub screens show behind them, one for each name they ask for.
		GUIPiece_HubScreenBackground background = gui.GetComponentInChildren<GUIPiece_HubScreenBackground>(true);
		foreach (string name in new[] { "profile", "overlay", "gift" }.Concat(s_hubObjects.Select(o => o.background)).Distinct())
		{
			GUITransition transition = Child(background.gameObject, name).AddComponent<GUITransition>();
			transition.autoShow = false;
			background.backgrounds.Add(new GUIPiece_HubScreenBackground.Background { name = name, transition = transition, particles = new ParticleSystem[0] });
		}

		// The main camera's transition helper plays the hub's camera move from the Animation beside
		// it, which holds the clip, as the camera's prefab would.
		MainCamera camera = MainCamera.Instance;
		UnityEngine.Object.DestroyImmediate(camera.transitionHelper.gameObject);
		GameObject helper = Child(camera.gameObject, "transitionHelper");
		Animation animation = helper.AddComponent<Animation>();
		animation.playAutomatically = false;
		animation.clip = Get<GUIScreen_Hub>(gui).cameraTransitionAnim;
		animation.AddClip(animation.clip, animation.clip.name);
		camera.transitionHelper = helper.AddComponent<CameraTransitionHelper>();

		Location location = Resources.Load<Location>("Locations/" + LocationName);
		Child(location.gameObject, "GUIWorldHubAnchor").AddComponent<GUIWorldHubAnchor>();
	}

	static GUIButton_WorldHubObject HubObject(GameObject gui, Transform root, string name, Type screen, string background)
	{
		GUIButton_WorldHubObject button = Child(root.gameObject, name).AddComponent<GUIButton_WorldHubObject>();
		button.screen = Get<GUIScreen>(gui, screen);
		button.backgroundName = background;
		return button;
	}
}
