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
	/// The run's HUD: shown on the game screen and kept on the screens pushed over it.
	/// </summary>
	static readonly Type[] s_hud =
	{
		typeof(GUIPiece_GameScore), typeof(GUIPiece_GameCoinCount), typeof(GUIPiece_GameDistance), typeof(GUIPiece_GamePauseToggle),
		typeof(GUIPiece_GameChallengeList), typeof(GUIPiece_GameNotification), typeof(GUIPiece_GameBooster),
	};

	/// <summary>
	/// The match's pieces, which its code shows as the match goes; the screens that end a match
	/// hold them, so they hide as it ends.
	/// </summary>
	static readonly Type[] s_matchPieces =
	{
		typeof(GUIPiece_GameNetPoints), typeof(GUIPiece_GameChallengeAttack), typeof(GUIPiece_GamePowerup), typeof(GUIPiece_GameNetPowerupLabels),
	};

	/// <summary>
	/// The pieces each screen shows while it is open: screen type, then its pieces' types.
	/// </summary>
	static readonly Type[][] s_screenPieces =
	{
		new[] { typeof(GUIScreen_Game) }.Concat(s_hud).ToArray(),
		new[] { typeof(GUIScreen_GamePause) }.Concat(s_hud).ToArray(),
		new[] { typeof(GUIScreen_GameNetChallengeIntro) }.Concat(s_hud).ToArray(),
		new[] { typeof(GUIScreen_GameNetChallengeResult) }.Concat(s_hud).ToArray(),
		new[] { typeof(GUIScreen_GameNetReconnect) }.Concat(s_hud).ToArray(),
		new[] { typeof(GUIScreen_GameDead), typeof(GUIPiece_GameScore), typeof(GUIPiece_GameCoinCount), typeof(GUIPiece_GameDistance) },
		new[] { typeof(GUIScreen_GameOver), typeof(GUIPiece_GameCoinCount) },
		new[] { typeof(GUIScreen_GameNetPodium) }.Concat(s_matchPieces).ToArray(),
		new[] { typeof(GUIScreen_GameNetDisconnected) }.Concat(s_matchPieces).ToArray(),
		new[] { typeof(GUIScreen_Hub), typeof(GUIPiece_Hub), typeof(GUIPiece_HubCoinCount), typeof(GUIPiece_HubTokenCount) },
		new[] { typeof(GUIScreen_HubMainMissions), typeof(GUIPiece_CommonBackButton), typeof(GUIPiece_HubCoinCount) },
		new[] { typeof(GUIScreen_HubShop), typeof(GUIPiece_HubScreenTitle), typeof(GUIPiece_HubCoinCount), typeof(GUIPiece_HubTokenCount) },
		new[] { typeof(GUIScreen_HubPhotos), typeof(GUIPiece_HubScreenTitle) },
		new[] { typeof(GUIScreen_HubNews), typeof(GUIPiece_HubCoinCount) },
		new[] { typeof(GUIScreen_HubGift), typeof(GUIPiece_HubCoinCount) },
		new[] { typeof(GUIScreen_HubOffer), typeof(GUIPiece_HubCoinCount) },
		new[] { typeof(GUIScreen_HubSupport), typeof(GUIPiece_CommonBackButton) },
		new[] { typeof(GUIScreen_Promo), typeof(GUIPiece_CommonBackButton) },
	};

	/// <summary>
	/// The buttons the code reads as switches (IsSelected after a click): owner type, field.
	/// </summary>
	static readonly (Type owner, string field)[] s_switches =
	{
		(typeof(GUIScreen_GamePause), "musicButton"), (typeof(GUIScreen_GamePause), "sfxButton"),
		(typeof(GUIPlayerName), "avatarEditButton"), (typeof(GUIPlayerName), "nameEditButton"), (typeof(GUIShopItemPedestal), "infoButton"),
	};

	/// <summary>
	/// The transitions held in fields that no code shows: they show with the screen or piece.
	/// </summary>
	static readonly string[] s_autoShownTransitions = { "descriptionTransition", "lastScoreTransition", "giftWindowTransition" };

	static partial void BuildScene(GameObject gui)
	{
		BuildWorldHub(gui);
		foreach (Type[] screen in s_screenPieces)
			Get<GUIScreen>(gui, screen[0]).pieces = screen.Skip(1).Select(piece => Get<GUIPiece>(gui, piece)).ToArray();
		MonoBehaviour[] behaviours = gui.GetComponentsInChildren<MonoBehaviour>(true);

		// A transition a screen or piece holds in a field is one its code shows when its turn comes.
		// A button sits under the transition its owner shows it with (fooButton or foo under
		// fooTransition), so a button not shown can't be pressed.
		foreach (MonoBehaviour owner in behaviours)
			foreach (FieldInfo field in SerializedFields(owner.GetType()))
			{
				if (!s_autoShownTransitions.Contains(field.Name))
					foreach (GUITransition transition in Transitions(field.GetValue(owner)))
						transition.autoShow = false;
				if (field.FieldType != typeof(GUITransition) || !field.Name.EndsWith("Transition"))
					continue;
				string stem = field.Name.Substring(0, field.Name.Length - "Transition".Length);
				FieldInfo button = owner.GetType().GetField(stem + "Button") ?? owner.GetType().GetField(stem);
				if (button != null && button.GetValue(owner) is GUIButton part && part.transform.parent == owner.transform)
					Under((GUITransition)field.GetValue(owner), part);
			}
		foreach (var (owner, field) in s_switches)
			foreach (Component component in gui.GetComponentsInChildren(owner, true))
				((GUIButton)owner.GetField(field).GetValue(component)).toggleMode = GUIButton.ToggleMode.Toggle;

		// The intro: each choice's buttons under the panel shown when its turn comes, the page's
		// button under its transition.
		GUIScreen_Tutorials intro = Get<GUIScreen_Tutorials>(gui);
		Under(intro.chooseCostumeTransition, intro.maleButton, intro.femaleButton);
		Under(intro.chooseEquipmentTransition, intro.skisButton, intro.snowboardButton);
		Under(intro.chooseDifficultyTransition, intro.easyButton, intro.hardButton);
		GUITransition pageButtonTransition = Child(intro.gameObject, "pageButtonTransition").AddComponent<GUITransition>();
		pageButtonTransition.autoShow = false;
		intro.pageButtonTransitions = new[] { pageButtonTransition };
		Under(pageButtonTransition, intro.pageButton);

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

		// The components the code looks up beside others: a texture loader draws on a UITexture,
		// a world-space label follows its object.
		foreach (GameObject go in behaviours.Select(b => b.gameObject).Distinct())
		{
			if (go.GetComponent<TextureResourceLoader>() && !go.GetComponent<UITexture>() && !go.GetComponent<Renderer>())
				go.AddComponent<UITexture>();
			if (go.GetComponent<GUIWorldSpaceLabel>() && !go.GetComponent<GUIGameObjectFollower>())
				Fill(go.AddComponent<GUIGameObjectFollower>().gameObject);
		}
	}

	/// <summary>
	/// label NAME: prints the text of the active label of that name (e.g. distanceText).
	/// </summary>
	static partial void SceneCommand(string verb, string argument, ref bool handled)
	{
		if (verb != "label")
			return;
		handled = true;
		GameObject go = Find(argument);
		UILabel label = go ? go.GetComponent<UILabel>() : null;
		Console.WriteLine(label ? argument + " " + label.text : "no active label named " + argument);
	}

	/// <summary>
	/// The managers' part of the scene: the intro's tutorial pages.
	/// </summary>
	static partial void ConfigureScene(GameManager manager)
	{
		ManagerPrefab<TutorialManager>(manager).pageSets = new[]
		{
			new TutorialManager.PageSet { name = "intro", pages = new[] { "tutorial_ride", "tutorial_jump" }
				.Select(name => new TutorialManager.Page { textureName = name, description = name.ToUpperInvariant(), commentMessages = new CommentMessage[0] }).ToArray() },
		};
	}

	static void Under(GUITransition transition, params Component[] parts)
	{
		foreach (Component part in parts)
			part.transform.SetParent(transition.transform, false);
	}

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
	/// The world hub: its button on the title with the hint that points at it, its root with an
	/// object for each hub screen and the starting mount's sign, and the anchor it stands at in the location, at the mission's start.
	/// </summary>
	static void BuildWorldHub(GameObject gui)
	{
		GameObject go = Child(gui, "GUIWorldHub");
		GUIWorldHub hub = go.AddComponent<GUIWorldHub>();
		hub.hubButton = Child(go, "hubButton");
		hub.hubButton.AddComponent<GUIButton_WorldHub>();
		Child(hub.hubButton, "hubHint").AddComponent<GUIWorldHubHint>();
		hub.root = Child(go, "root").transform;
		hub.giftButton = HubObject(gui, hub.root, "giftButton", typeof(GUIScreen_HubGift), "gift");
		foreach (var hubObject in s_hubObjects)
			HubObject(gui, hub.root, hubObject.name, hubObject.screen, hubObject.background);
		Child(hub.root.gameObject, "mountButton").AddComponent<GUIButton_WorldHubStartingMount>();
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
