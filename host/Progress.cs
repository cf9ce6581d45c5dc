// The start's content for progress and the shop, in its plainest form: each main mission's
// challenges (one of each kind) and medals, a second main mission and the credits mission, ranks
// the stars can reach, the item sets the shop shows with their costs (costumes, avatars, equipment,
// boosters with the modifiers they apply, challenge stars, a collection, store products), the
// boosters a mission starts with, the gifts' rewards and the shop's tabs.
//
// Commands:  tap ICON  taps the shop tab, shop item or game booster of that icon (an item's is its
//                      name) once it shows
//            complete  completes every objective with the game's debug call (the credits follow)
//            progress  prints coins, tokens, rank, stars, the items owned and equipped, the
//                      mission's challenges and the player's boosted state
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	static Mission s_escapeMission;
	static Mission s_creditsMission;
	static List<Reward_Coins> s_giftRewards;

	static partial void BuildProgressContent()
	{
		StartingMount onFoot = Resources.Load<StartingMount>("StartingMounts/on_foot");
		s_escapeMission = MissionOn(typeof(Mission_Escape), "mission_escape", onFoot);
		s_creditsMission = MissionOn(typeof(Mission_Singleplayer), "mission_credits", onFoot);
		foreach (Mission mission in new[] { s_mission, s_escapeMission, s_creditsMission })
			mission.iconName = mission.name;
		foreach (Mission mission in new[] { s_escapeMission, s_creditsMission })
		{
			// The run's content (threat, chains, second chances, stings) is the first mission's.
			mission.modifiers.AddRange(s_mission.modifiers);
			mission.collectableChains.AddRange(s_mission.collectableChains);
			mission.collectableChainsTrickShots.AddRange(s_mission.collectableChainsTrickShots);
			mission.secondChanceBoosters.AddRange(s_mission.secondChanceBoosters);
			mission.finishStings = s_mission.finishStings;
		}

		// The items beyond the intro's: an outfit in a collection, one too dear, one a rank gives.
		Item[] costumes = Items(typeof(Item_Costume), "costume_ninja", "costume_yeti", "costume_king");
		Item[] avatars = Items(typeof(Item), "avatar_ninja");
		Item[] equipment = Items(typeof(Item_Equipment), "skis_pro");
		costumes[0].cost = 300;
		costumes[1].cost = 20000;
		costumes[2].requirements.rank = 2;
		avatars[0].requirements.item = costumes[0];
		equipment[0].cost = 300;
		equipment[0].statLines = new[] { "STAT_SPEED" };
		// Ad gifts give coins, not items.
		foreach (Item item in costumes.Concat(equipment))
			item.giftChance = 0f;
		((Item_Equipment)equipment[0]).playerReferenceName = ((Item_Equipment)s_items["equipment"][0]).playerReferenceName;
		s_items["costume"] = s_items["costume"].Concat(costumes).ToArray();
		s_items["avatar"] = s_items["avatar"].Concat(avatars).ToArray();
		s_items["equipment"] = s_items["equipment"].Concat(equipment).ToArray();

		Item_Collection collection = (Item_Collection)Items(typeof(Item_Collection), "collection_ninja")[0];
		collection.items = new[] { costumes[0], avatars[0] };
		collection.productId = collection.name;
		collection.promoImageName = "promo_ninja";
		collection.promoDescription = "PROMO_NINJA";
		collection.discount.onlineFlag = "promo_ninja";
		costumes[0].collections = avatars[0].collections = new[] { collection };
		s_items["collection"] = new Item[] { collection };

		// Boosters, each with a modifier it applies while it lasts.
		Item_CoinMagnet magnet = (Item_CoinMagnet)Items(typeof(Item_CoinMagnet), "booster_magnet")[0];
		Item_SuperBlueBoost superBlue = (Item_SuperBlueBoost)Items(typeof(Item_SuperBlueBoost), "booster_superblue")[0];
		Item_InstantMount instantMount = (Item_InstantMount)Items(typeof(Item_InstantMount), "booster_mount")[0];
		magnet.cost = 150;
		superBlue.cost = 250;
		instantMount.cost = 200;
		instantMount.playerReferenceName = ((Item_Equipment)s_items["equipment"][0]).playerReferenceName;
		ModifierOn(magnet.gameObject, typeof(Modifier_PlayerMaxSpeed));
		ModifierOn(superBlue.gameObject, typeof(Modifier_PlayerFlameDuration)).GetComponent<Modifier_PlayerFlameDuration>().level = FlamePowerup.Level.SuperBlue;
		ModifierOn(instantMount.gameObject, typeof(Modifier_PlayerGlide));
		// The missions' second chance is a booster too: the item sets are what refreshes an item's cost.
		s_items["booster"] = new Item[] { magnet, superBlue, instantMount }.Concat(s_mission.secondChanceBoosters).ToArray();

		Item[] stars = Items(typeof(Item_ChallengeStar), "challenge_star_1", "challenge_star_2", "challenge_star_3");
		foreach (Item star in stars)
			star.cost = 400;
		s_items["challenge_star"] = stars;

		// Store products: the store stays unpaid, so none of them can be bought.
		Item[] products = Items(typeof(Item_CoinPack), "coin_pack").Concat(Items(typeof(Item_TokenPack), "token_pack")).Concat(Items(typeof(Item_CoinDoubler), "coin_doubler")).ToArray();
		foreach (Item_Product product in products)
			product.productId = product.name;
		s_items["product"] = products;

		// Challenges a run can reach: time and distance ones on the first mission, counted ones
		// on the second. Their names are their save keys, so each is unique.
		string skierCategory = Resources.Load<PlayerReference>("Players/" + instantMount.playerReferenceName).playerPrefab.category;
		s_mission.challenges.Add(NewChallenge(typeof(Challenge_AvoidMounts), "challenge_stay_on_skis", c => { ((Challenge_AvoidMounts)c).desiredCategory = skierCategory; ((Challenge_AvoidMounts)c).timeRequirements.time = 5f; }));
		s_mission.challenges.Add(NewChallenge(typeof(Challenge_AvoidCollect), "challenge_skip_coins", c => ((Challenge_AvoidCollect)c).collectableCategories = new[] { "coin" }));
		List<string> hazards = Resources.Load<Location>("Locations/" + LocationName).spawnSettings.spawnParams.SelectMany(p => p.prefabs)
			.Select(p => p.GetComponent<Hazard>()).Where(h => h).Select(h => h.category).ToList();
		s_mission.challenges.Add(NewChallenge(typeof(Challenge_AvoidHazards), "challenge_no_hazards", c => { ((Challenge_AvoidHazards)c).hazardCategories = hazards; ((Challenge_AvoidHazards)c).timeRequirements.time = 20f; }));
		s_mission.challenges.Add(NewChallenge(typeof(Challenge_AvoidTriggerEffect), "challenge_no_effects", c => ((Challenge_AvoidTriggerEffect)c).distanceRequirements.distance = 200));
		foreach (Type type in new[] { typeof(Challenge_Backflip), typeof(Challenge_CollectChain), typeof(Challenge_BypassMount), typeof(Challenge_Burn), typeof(Challenge_BurnOnBypass), typeof(Challenge_BreakSnowball) })
			s_escapeMission.challenges.Add(NewChallenge(type, type.Name.ToLowerInvariant(), null));

		// Medals: points on the first mission, metres on the escape; their rewards come on the
		// rank screen.
		Medals(s_mission, new[] { 100, 500, 2000 }, NewReward<Reward_Coins>(r => r.coins = 500), NewReward<Reward_Item>(r => r.Item = collection), NewReward<Reward_Tokens>(r => r.tokens = 5));
		Medals(s_escapeMission, new[] { 100, 300, 600 }, NewReward<Reward_Booster>(r => { r.boosterItem = magnet; r.boosterCount = 2; }), NewReward<Reward_Coins>(r => r.coins = 1000), null);

		// A starting mount the first mission gives on the rank screen once it has three stars; the
		// escape's own is given with its first star.
		StartingMount runningStart = ScriptableObject.CreateInstance<StartingMount>();
		runningStart.name = "running_start";
		runningStart.playerSpawnDelay = 2f;
		Engine.AddResource("StartingMounts/" + runningStart.name, runningStart);
		GameObject mountConfig = Child(s_mission.gameObject, runningStart.name);
		MissionStartingMount startingMount = mountConfig.AddComponent<MissionStartingMount>();
		startingMount.startingMountName = runningStart.name;
		startingMount.requiredStars = 3;
		startingMount.selectTitle = "MOUNT_RUNNING_START";
		Fill(mountConfig);
		s_mission.startingMounts.Add(startingMount);
		s_escapeMission.startingMounts[0].requiredStars = 1;

		// The second mission is unlocked with coins on the map; the missions start with the
		// boosters and modifiers.
		s_escapeMission.cost = 500;
		foreach (Mission mission in new[] { s_mission, s_escapeMission })
			mission.startingBoosters.AddRange(new Item_Booster[] { magnet, superBlue, instantMount });
		s_mission.modifiers.Add(Prefab(typeof(Modifier_PlayerTrickCoins)).GetComponent<Modifier>());
		s_escapeMission.modifiers.Add(Prefab(typeof(Modifier_PlayerEscapeBoost)).GetComponent<Modifier>());

		s_giftRewards = new[] { 100, 250, 500 }.Select(coins => NewReward<Reward_Coins>(r => r.coins = coins)).ToList();
	}

	static partial void ConfigureProgress(GameManager manager)
	{
		MissionManager missionManager = ManagerPrefab<MissionManager>(manager);
		missionManager.mainMissions.Add(s_escapeMission);
		missionManager.creditsMission = s_creditsMission;

		int[] starsToComplete = { 2, 4, 6, 4, 10 };
		ManagerPrefab<RankManager>(manager).ranks = starsToComplete.Select(stars => new RankManager.RankDescriptor { starsToComplete = stars }).ToArray();

		GiftManager gifts = ManagerPrefab<GiftManager>(manager);
		gifts.coinRewards = s_giftRewards;
		gifts.scheduledFreeGifts = new[] { new GiftManager.ScheduledFreeGiftConfig { name = "free_gift", days = 3 } };
		gifts.freeGiftNotificationConfig = new[] { new GiftManager.FreeGiftNotificationConfig { title = "GIFT_TITLE", subtitle = "GIFT_SUBTITLE" } };

		GUIScreen_HubShop shop = UnityEngine.Object.FindObjectOfType<GUIScreen_HubShop>();
		shop.tabs = new[]
		{
			new GUIScreen_HubShop.Tab { iconName = "tab_outfits", itemSetNames = new[] { "costume", "avatar" } },
			new GUIScreen_HubShop.Tab { iconName = "tab_equipment", itemSetNames = new[] { "equipment" } },
			new GUIScreen_HubShop.Tab { iconName = "tab_boosters", itemSetNames = new[] { "booster", "challenge_star" } },
			new GUIScreen_HubShop.Tab { iconName = "tab_collections", itemSetNames = new[] { "collection" }, hasProducts = true },
			new GUIScreen_HubShop.Tab { iconName = "tab_store", itemSetNames = new[] { "product" }, hasProducts = true, showOffers = true },
		};
		// The pedestal's buttons are inside the containers it shows and hides; a buy button still
		// answers a tap when it can't buy: with the prompt to get more coins, or the store's refusal.
		GUIShopItemPedestal pedestal = shop.itemPedestal;
		foreach ((GameObject container, GUIButton button) in new[] { (pedestal.buyContainer, pedestal.buyButton), (pedestal.buyDiscountedContainer, pedestal.buyDiscountedButton),
			(pedestal.selectContainer, pedestal.selectButton), (pedestal.lockedContainer, pedestal.lockedButton), (pedestal.buyProductContainer, pedestal.buyProductButton),
			(pedestal.buyDiscountedProductContainer, pedestal.buyDiscountedProductButton) })
			button.transform.SetParent(container.transform, false);
		pedestal.buyButton.allowDisabledClicks = pedestal.buyDiscountedButton.allowDisabledClicks = true;
		pedestal.buyProductButton.allowDisabledClicks = pedestal.buyDiscountedProductButton.allowDisabledClicks = true;
		pedestal.iceHitSounds = new[] { pedestal.coinRainCompleteSound };
	}

	static partial void ProgressCommand(string verb, string argument, ref bool handled)
	{
		if (verb == "tap")
		{
			handled = true;
			// As a player would, it waits (up to ten seconds) for the element to show and the
			// screens to stop moving.
			GUIButton button = null;
			for (int i = 0; i < 600 && !(button = GUIScreenManager.IsBlocked ? null : FindElementButton(argument)); i++)
				Engine.Frame(FrameTime);
			Console.WriteLine(button ? "tapped " + argument : "no shown element of " + argument);
			if (button) UICamera.Press(button.gameObject);
			Engine.RunFrames(120, FrameTime);
		}
		else if (verb == "complete")
		{
			// The game's debug completion: every challenge, medal and starting mount, finalised.
			handled = true;
			ChallengeManager.Instance.DebugCompleteAll();
			Engine.RunFrames(60, FrameTime);
		}
		else if (verb == "progress")
		{
			handled = true;
			PrintStatus();
		}
	}

	//---------------------------------------------------------------------
	// Content helpers

	static Challenge NewChallenge(Type type, string name, Action<Challenge> setup)
	{
		Challenge challenge = (Challenge)Prefab(type).GetComponent(type);
		challenge.name = name;
		challenge.description = name.ToUpperInvariant();
		challenge.iconName = name;
		if (setup != null) setup(challenge);
		return challenge;
	}

	static void Medals(Mission mission, int[] scores, params Reward[] rewards)
	{
		string[] icons = { "Medal_Bronze", "Medal_Silver", "Medal_Gold" };
		for (int i = 0; i < scores.Length; i++)
		{
			GameObject go = Child(mission.gameObject, mission.name + "_" + icons[i].ToLowerInvariant());
			MissionMedal medal = go.AddComponent<MissionMedal>();
			medal.score = scores[i];
			medal.iconName = icons[i];
			medal.description = icons[i].ToUpperInvariant();
			medal.reward = rewards[i];
			Fill(go);
			mission.medals.Add(medal);
		}
	}

	static T NewReward<T>(Action<T> setup) where T : Reward
	{
		T reward = Prefab(typeof(T)).GetComponent<T>();
		setup(reward);
		return reward;
	}

	static GameObject ModifierOn(GameObject owner, Type type)
	{
		GameObject go = Child(owner, type.Name);
		go.AddComponent(type);
		Fill(go);
		return go;
	}

	//---------------------------------------------------------------------
	// Commands

	/// <summary>
	/// The button of the shown shop tab, shop item or game booster whose icon is the given one.
	/// </summary>
	static GUIButton FindElementButton(string icon)
	{
		foreach (GUIElement_Base element in UnityEngine.Object.FindObjectsOfType<GUIElement_Base>().Where(e => e.gameObject.activeInHierarchy))
		{
			if (element is GUIElement_ShopItem && ((GUIElement_ShopItem)element).iconSprite.spriteName == icon) return ((GUIElement_ShopItem)element).button;
			if (element is GUIElement_ShopTab && ((GUIElement_ShopTab)element).iconSprite.spriteName == icon) return ((GUIElement_ShopTab)element).button;
			if (element is GUIElement_GameBooster && ((GUIElement_GameBooster)element).iconSprite.spriteName == icon) return ((GUIElement_GameBooster)element).button;
		}
		return null;
	}

	static void PrintStatus()
	{
		ChallengeManager.Instance.CountStars();
		RankManager rank = Singleton<RankManager>.Instance;
		Console.WriteLine("coins " + SaveGameManager.Coins + " tokens " + SaveGameManager.Tokens + " rank " + rank.CurrentRank + " stars " + ChallengeManager.Instance.TotalCurrentStars + "/" + ChallengeManager.Instance.TotalMaxStars
			+ " (" + rank.StarsForCurrentRank + "/" + rank.CurrentRankDescriptor.starsToComplete + " on this rank)");
		Console.WriteLine("equipped " + string.Join(" ", ItemManager.Instance.itemSets.Where(s => s.EquippedItem).Select(s => s.EquippedItem.name)));
		Console.WriteLine("owned " + string.Join(" ", ItemManager.Instance.itemSets.SelectMany(s => s.items).Where(i => SaveGameManager.GetItem(i.name).Count > 0).Select(i => i.name + " " + SaveGameManager.GetItem(i.name).Count)));
		if (Mission.Instance)
			Console.WriteLine("mission " + Mission.Instance.name + " challenges " + string.Join(" ", Mission.Instance.challenges.Select(c => c.name + (c.IsComplete ? " done" : ""))));
		if (Player.Instance)
			Console.WriteLine("player " + Player.Instance.name + " ignition " + Player.Instance.IgnitionLevel + " max speed " + Player.Instance.Actor.basePhysics.maxSpeed.Value
				+ (Item_Booster.Instance ? " booster " + Item_Booster.Instance.name + " " + Item_Booster.Instance.CurrentProgress.ToString("0.00") : ""));
	}
}
