using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Rewards, rank, items, medals, challenges and tutorials kept in the save game; the commentator and trick shots.</summary>
[Collection("Engine")]
public class ProgressTests
{
	/// <summary>
	/// Reaches the private fields and methods the tests set directly, such as m_stateMachine and
	/// m_currentRank.
	/// </summary>
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>A new start of the game with its save game in the given (or a new) data folder; returns the folder.</summary>
	static string NewGame(string dataPath = null)
	{
		NewProcess.Reset();
		// A new folder per game keeps tests from sharing a save game. Passing an old folder back
		// stands for a restart.
		Engine.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "progress-" + Guid.NewGuid().ToString("N"));
		new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
		return Engine.DataPath;
	}

	/// <summary>An item asset, as the item sets hold them.</summary>
	static T Asset<T>(string name, int cost = 0) where T : Item
	{
		T item = Engine.CreatePrefab(name).AddComponent<T>();
		item.cost = cost;
		item.requirements = new Item.Requirements();
		item.discount = new Item.Discount();
		item.challenges = new List<Challenge>();
		return item;
	}

	static RankManager Ranks(params int[] starsToComplete)
	{
		RankManager ranks = new GameObject("RankManager").AddComponent<RankManager>();
		// One descriptor per argument: Ranks(3, 4) means rank 1 needs 3 stars and rank 2 needs 4.
		ranks.ranks = Array.ConvertAll(starsToComplete, s => new RankManager.RankDescriptor { starsToComplete = s });
		return ranks;
	}

	static ItemManager Items(params ItemSet[] sets)
	{
		ItemManager items = new GameObject("ItemManager").AddComponent<ItemManager>();
		items.itemSets = sets;
		return items;
	}

	static T Challenge<T>(string name) where T : Challenge
	{
		GameObject go = new GameObject(name);
		// The component is added while the object is inactive, so Unity runs its Awake only on
		// activation, after the requirement fields are filled.
		go.SetActive(false);
		T challenge = go.AddComponent<T>();
		challenge.baseRequirements = new Challenge.BaseRequirements { items = new Item[0], missions = new Mission[0] };
		challenge.tipMessages = new Challenge.TipMessages { playerCategories = new string[0] };
		go.SetActive(true);
		return challenge;
	}

	/// <summary>A mission set as the current one, running or not; inactive, so only its state counts.</summary>
	static Mission RunningMission(bool running)
	{
		GameObject go = new GameObject("mission_test");
		go.SetActive(false);
		Mission mission = go.AddComponent<Mission_Singleplayer>();
		Mission.Instance = mission;
		object stateMachine = typeof(Mission).GetField("m_stateMachine", All).GetValue(mission);
		// The state machine's only generic argument is the state enum, so the state is parsed by
		// name.
		Type state = stateMachine.GetType().GetGenericArguments()[0];
		stateMachine.GetType().GetMethod("SetState").Invoke(stateMachine, new object[] { Enum.Parse(state, running ? "Running" : "None"), false });
		return mission;
	}

	static void SetDistance(Mission mission, int distance)
	{
		// The distance is set directly to stand for how far the run has gone.
		typeof(Mission).GetField("m_currentDistance", All).SetValue(mission, distance);
	}

	//---------------------------------------------------------------------------------------------

	[Fact]
	public void GiftRewardsCreditTheSaveGameOncePerTransaction()
	{
		string data = NewGame();
		Ranks(10);
		Item_Booster magnet = Asset<Item_Booster>("booster_magnet");
		Item hat = Asset<Item>("hat", 500);
		Item missionKey = Asset<Item>("mission_key", 1000);
		Items(new ItemSet { name = "booster", items = new Item[] { magnet } },
			new ItemSet { name = "costume", canEquipItems = true, items = new Item[] { hat, missionKey } }).RefreshCurrentCosts();
		GiftManager gifts = new GameObject("GiftManager").AddComponent<GiftManager>();
		Reward_Coins coinPack = gifts.gameObject.AddComponent<Reward_Coins>();
		coinPack.coins = 100;
		Reward_Booster boosterPack = gifts.gameObject.AddComponent<Reward_Booster>();
		boosterPack.boosterItem = magnet;
		gifts.coinRewards = new List<Reward_Coins> { coinPack };
		gifts.boosterRewards = new List<Reward_Booster> { boosterPack };
		int coins = SaveGameManager.Coins;

		// A deep-link gift of 250 coins, 3 boosters and an item, each given twice under its id.
		Reward coinGift = gifts.FindReward("coins", 250);
		Reward boosterGift = gifts.FindReward("booster_magnet", 3);
		Reward itemGift = gifts.FindReward("hat", 1);
		// Tokens and keys are given by rewards added directly rather than found through
		// FindReward.
		Reward_Tokens tokenGift = gifts.gameObject.AddComponent<Reward_Tokens>();
		tokenGift.tokens = 4;
		Reward_Key keyGift = gifts.gameObject.AddComponent<Reward_Key>();
		keyGift.unlockedItem = missionKey;
		int tokens = SaveGameManager.Tokens;
		// Each id is given twice. The asserts expect coins + 250, not + 500, and a single hat.
		for (int i = 0; i < 2; ++i)
		{
			coinGift.GiveToPlayer("tx-coins");
			boosterGift.GiveToPlayer("tx-booster");
			itemGift.GiveToPlayer("tx-item");
			tokenGift.GiveToPlayer("tx-tokens");
			keyGift.GiveToPlayer("tx-key");
		}
		Assert.Equal(coins + 250, SaveGameManager.Coins);
		Assert.Equal(3, magnet.CurrentCount);
		Assert.True(hat.Unlocked);
		Assert.Equal(1, SaveGameManager.GetItem("hat").Count);
		Assert.Equal(tokens + 4, SaveGameManager.Tokens);
		Assert.True(missionKey.Unlocked);

		// A max combo reward only ever raises the saved maximum.
		GameObject go = new GameObject("StuntManager");
		go.SetActive(false);
		StuntManager stunts = go.AddComponent<StuntManager>();
		stunts.stunts = new Stunt[0];
		go.SetActive(true);
		Reward_MaxCombo high = go.AddComponent<Reward_MaxCombo>();
		high.maxCombo = 8;
		Reward_MaxCombo low = go.AddComponent<Reward_MaxCombo>();
		low.maxCombo = 5;
		// 5 is given after 8 but does not lower the maximum.
		high.GiveToPlayer("");
		low.GiveToPlayer("");
		Engine.Frame();
		Assert.Equal(8, stunts.MaxCombo);
		SaveGameManager.Save();

		// The next session still knows the transactions.
		NewGame(data);
		Assert.Equal(coins + 250, SaveGameManager.Coins);
		Assert.True(SaveGameManager.HasTransaction("tx-coins"));
		// A new reward object with a known id is still refused after the restart, because
		// transactions live in the save game.
		Reward_Coins again = new GameObject("reward").AddComponent<Reward_Coins>();
		again.coins = 250;
		again.GiveToPlayer("tx-coins");
		Assert.Equal(coins + 250, SaveGameManager.Coins);
	}

	[Fact]
	public void RankFollowsFinalisedStarsAndDifficultyIsKeptInTheSaveGame()
	{
		string data = NewGame();
		Item hat = Asset<Item>("hat");
		for (int i = 0; i < 3; ++i)
		{
			Challenge_CollectChain challenge = Engine.CreatePrefab("hat_challenge_" + i).AddComponent<Challenge_CollectChain>();
			challenge.rewardStars = 2;
			hat.challenges.Add(challenge);
		}
		Items(new ItemSet { name = "costume", canEquipItems = true, items = new Item[] { hat } });
		Mission mission = Asset<Mission_Singleplayer>("mission_a");
		GameObject medalObject = new GameObject("gold");
		medalObject.transform.SetParent(mission.transform, false);
		MissionMedal medal = medalObject.AddComponent<MissionMedal>();
		medal.rewardStars = 3;
		mission.medals.Add(medal);
		new GameObject("MissionManager").AddComponent<MissionManager>().mainMissions.Add(mission);
		new GameObject("ChallengeManager").AddComponent<ChallengeManager>();
		SaveGameManager.CreateMission(mission.MissionId, mission.Units, mission.Sorting);
		SaveGameManager.CreateMedal(mission.MissionId, medal.name);
		RankManager ranks = Ranks(3, 4);

		// With no stars finalised the player is on rank 1 with 0 stars.
		ranks.Load();
		Assert.Equal(1, ranks.CurrentRank);
		Assert.Equal(0, ranks.StarsForCurrentRank);

		// Exactly a rank's stars reach the next rank; the last rank counts on past its need.
		medal.IsFinalised = true;
		// The gold medal's 3 stars exactly meet rank 1's need of 3, giving rank 2 with 0 stars.
		ranks.Load();
		Assert.Equal(2, ranks.CurrentRank);
		Assert.Equal(0, ranks.StarsForCurrentRank);
		hat.challenges.ForEach(c => c.IsFinalised = true);
		// Three challenges of 2 stars add 6. Rank 2 needs 4, but as the last rank it shows 6
		// instead of advancing.
		ranks.Load();
		Assert.Equal(2, ranks.CurrentRank);
		Assert.Equal(6, ranks.StarsForCurrentRank);

		// Choosing a difficulty saves it and tells the listeners once.
		List<Difficulty> changes = new List<Difficulty>();
		RankManager.DifficultyChanged += d => changes.Add(d);
		ranks.CurrentDifficulty = Difficulty.Hard;
		// Setting the same difficulty again raises no second event.
		ranks.CurrentDifficulty = Difficulty.Hard;
		Assert.Equal(new[] { Difficulty.Hard }, changes);
		SaveGameManager.Save();

		// A loaded save game brings it back and tells the listeners too.
		NewGame(data);
		RankManager.DifficultyChanged += d => changes.Add(d);
		Items(new ItemSet { name = "costume", items = new Item[0] });
		new GameObject("MissionManager").AddComponent<MissionManager>();
		new GameObject("ChallengeManager").AddComponent<ChallengeManager>();
		RankManager loaded = Ranks(3, 4);
		loaded.Load();
		Assert.Equal(Difficulty.Hard, loaded.CurrentDifficulty);
		// One Hard comes from the choice and one from the load.
		Assert.Equal(new[] { Difficulty.Hard, Difficulty.Hard }, changes);
	}

	[Fact]
	public void EquippedItemIsKeptInTheSaveGameAndGatesChallenges()
	{
		string data = NewGame();
		Ranks(10);
		Item coat = Asset<Item>("coat", 100);
		Item scarf = Asset<Item>("scarf");
		Item hat = Asset<Item>("hat");
		ItemManager items = Items(new ItemSet { name = "costume", canEquipItems = true, items = new Item[] { coat, scarf, hat } });
		items.Load(false);
		items.RefreshCurrentCosts();
		ItemSet costumes = items.GetItemSet("costume");
		Challenge_CollectChain challenge = Challenge<Challenge_CollectChain>("wear_the_hat");
		challenge.baseRequirements.items = new Item[] { hat };

		// With nothing saved the first unlocked item is worn.
		Assert.Equal(scarf, costumes.EquippedItem);
		// Coat is listed first, but at cost 100 it is passed over for scarf.
		Assert.False(challenge.HasBasicRequirements);

		List<Item> equipped = new List<Item>();
		ItemManager.ItemEquipped += i => equipped.Add(i);
		items.EquipItem(hat);
		// An unknown name changes nothing and raises no event.
		costumes.EquipItem("no_such_item");
		Assert.Equal(new[] { hat }, equipped);
		Assert.True(items.IsItemEquipped(hat));
		Assert.True(challenge.HasBasicRequirements);
		SaveGameManager.Save();

		// The next session wears the same item.
		NewGame(data);
		Ranks(10);
		Item hat2 = Asset<Item>("hat");
		ItemManager items2 = Items(new ItemSet { name = "costume", canEquipItems = true, items = new Item[] { Asset<Item>("coat", 100), Asset<Item>("scarf"), hat2 } });
		items2.Load(true);
		items2.RefreshCurrentCosts();
		Assert.Equal(hat2, items2.GetItemSet("costume").EquippedItem);
	}

	[Fact]
	public void ItemSetsFallBackToTheirDefaultAndItemsAreFoundByNameOrProduct()
	{
		NewGame();
		Ranks(10);
		Item coat = Asset<Item>("coat", 100);
		Item scarf = Asset<Item>("scarf");
		Item_Booster magnet = Asset<Item_Booster>("magnet");
		Item_CoinDoubler pack = Asset<Item_CoinDoubler>("pack");
		pack.productId = "com.game.pack";
		pack.discountedProductId = "com.game.pack_sale";
		ItemManager items = Items(new ItemSet { name = "costume", canEquipItems = true, items = new Item[] { coat, scarf } },
			new ItemSet { name = "booster", items = new Item[] { magnet, pack } });
		// Only coat's cost is refreshed here.
		items.itemSets[0].items[0].RefreshCurrentCost();
		ItemSet costumes = items.GetItemSet("costume");
		ItemSet boosters = items.GetItemSet("booster");

		// A saved item that is no longer known, or not unlocked, falls back to the default.
		SaveGameManager.SetString(ItemSet.EquippedItemKeyPrefix + "costume", "cape");
		Assert.Equal(scarf, costumes.EquippedItem);
		// Equipping by name works even on an item that is not unlocked. UnequipLockedItems then
		// reverts it.
		costumes.EquipItem("coat");
		Assert.Equal(coat, costumes.EquippedItem);
		items.UnequipLockedItems();
		Assert.Equal(scarf, costumes.EquippedItem);

		// Sets that do not equip wear nothing.
		int equips = 0;
		ItemManager.ItemEquipped += i => equips++;
		boosters.EquipItem("magnet");
		Assert.Equal(0, equips);
		Assert.Null(boosters.EquippedItem);
		Assert.False(items.IsItemEquipped(magnet));

		Assert.Equal(scarf, items.GetItem("scarf"));
		Assert.Equal(scarf, items.GetItem("costume", "scarf"));
		Assert.Null(items.GetItem("booster", "scarf"));
		Assert.Null(items.GetItem("no_set", "scarf"));
		Assert.Equal(boosters, items.GetItemSet(magnet));
		Assert.Equal(pack, items.FindProduct("com.game.pack"));
		// A product is found by either its normal or its discounted id.
		Assert.Equal(pack, items.FindProduct("com.game.pack_sale"));
		Assert.Null(items.FindProduct("com.game.other"));
	}

	[Fact]
	public void MedalCountsCountCompletedMedalsOfMainMissions()
	{
		NewGame();
		MissionManager missions = new GameObject("MissionManager").AddComponent<MissionManager>();
		Mission race = Asset<Mission_Singleplayer>("race");
		Mission escape = Asset<Mission_Escape>("escape");
		Mission eventMission = Asset<Mission_Singleplayer>("event");
		missions.mainMissions.AddRange(new[] { race, escape });
		missions.eventMissions.Add(eventMission);
		foreach (Mission mission in new[] { race, escape, eventMission })
		{
			SaveGameManager.CreateMission(mission.MissionId, mission.Units, mission.Sorting);
			foreach (var (icon, score) in new[] { ("Medal_Gold", 3000), ("Medal_Silver", 2000), ("Medal_Bronze", 1000) })
			{
				GameObject go = new GameObject(icon);
				go.transform.SetParent(mission.transform, false);
				MissionMedal medal = go.AddComponent<MissionMedal>();
				medal.iconName = icon;
				medal.score = score;
				mission.medals.Add(medal);
			}
			// Race scores 2000 and the others 3500. Gold (3000) is reached by escape only, since
			// the event mission is not a main mission, giving 1. Silver and bronze are each
			// reached by race and escape, giving 2.
			SaveGameManager.AddLeaderboardEntry(mission.MissionId, SaveGameManager.GenerateLeaderboardEntry("", "me", mission == race ? 2000 : 3500, Difficulty.Easy, ""));
		}

		Assert.Equal(1, missions.GetMedalCount("Medal_Gold"));
		Assert.Equal(2, missions.GetMedalCount("Medal_Silver"));
		Assert.Equal(2, missions.GetMedalCount("Medal_Bronze"));
	}

	[Fact]
	public void CountChallengeCompletesOnceARunReachesItsCount()
	{
		NewGame();
		Mission mission = RunningMission(false);
		Challenge_CollectChain challenge = Challenge<Challenge_CollectChain>("chains_3");
		challenge.countRequirements = new Challenge_Count.CountRequirements { count = 3 };
		challenge.collectChainRequirements = new Challenge_CollectChain.CollectChainRequirements { chainCategory = "coins" };
		int completions = 0;
		challenge.OnChallengeComplete += c => completions++;

		// Chains outside a run, or of another category, do not count.
		CollectableChain.ChainCollected(null, "coin", "coins");
		Assert.Equal(0, challenge.Count);
		RunningMission(true);
		Mission.MissionStarted(Mission.Instance);
		CollectableChain.ChainCollected(null, "coin", "tokens");
		CollectableChain.ChainCollected(null, "coin", "coins");
		CollectableChain.ChainCollected(null, "coin", "coins");
		Mission.Stopped();
		Assert.False(challenge.IsComplete);
		// The run stopped at 2 of 3, so the best ratio is 2/3.
		Assert.Equal(2f / 3f, challenge.BestCompletionRatio, 4);

		// The next run counts from zero again.
		Mission.MissionStarted(Mission.Instance);
		CollectableChain.ChainCollected(null, "coin", "coins");
		// The count restarts at 0 while the best ratio keeps 2/3.
		Assert.Equal(1, challenge.Count);
		Assert.Equal(2f / 3f, challenge.BestCompletionRatio, 4);
		CollectableChain.ChainCollected(null, "coin", "coins");
		CollectableChain.ChainCollected(null, "coin", "coins");
		Assert.True(challenge.IsComplete);
		Assert.Equal(1, completions);
		// Completion fires once and deactivates the challenge's object.
		Assert.False(challenge.gameObject.activeSelf);
	}

	[Fact]
	public void TimeAndDistanceChallengesKeepTheBestStretch()
	{
		NewGame();
		Mission mission = RunningMission(true);
		Challenge_AvoidHazards time = Challenge<Challenge_AvoidHazards>("no_hazards_1s");
		time.timeRequirements = new Challenge_Time.TimeRequirements { time = 1f };
		Challenge_AvoidCollect distance = Challenge<Challenge_AvoidCollect>("no_coins_100m");
		distance.distanceRequirements = new Challenge_Distance.DistanceRequirements { distance = 100 };
		distance.collectableCategories = new[] { "coin" };
		Collectable_Coin coin = Engine.CreatePrefab("coin").AddComponent<Collectable_Coin>();
		coin.category = "coin";
		time.hazardCategories.Add("rock");
		Hazard rock = Engine.CreatePrefab("rock").AddComponent<Hazard>();
		rock.category = "rock";
		Mission.MissionStarted(mission);

		// Streaks broken by a hazard and a coin; when the run stops the longest are kept.
		SetDistance(mission, 80);
		// At about 1/60 s a frame, 30 frames are half of the 1 s need.
		Engine.RunFrames(30);
		Player.HitHazard(null, rock, new Player.HitHazardInfo());
		Collectable.OnPlayerCollect(null, coin);
		SetDistance(mission, 150);
		Engine.RunFrames(6);
		Mission.Stopped();
		Assert.Equal(0.5f, time.BestCompletionRatio, 1);
		// 80 m of 100 gives 0.8. After the coin only 70 m (150 - 80) pass, so 0.8 is kept.
		// Likewise the 6 frames after the hazard do not beat 0.5.
		Assert.Equal(0.8f, distance.BestCompletionRatio, 4);
		Assert.False(time.IsComplete || distance.IsComplete);

		// A longer run completes both.
		Mission.MissionStarted(mission);
		// The distance stretch is measured again from 0 here.
		SetDistance(mission, 0);
		// 61 frames go just past the 1 s need.
		Engine.RunFrames(61);
		SetDistance(mission, 100);
		Engine.Frame();
		Assert.True(time.IsComplete);
		Assert.True(distance.IsComplete);
	}

	[Fact]
	public void TutorialSetsAreDueByRankAndSkippedPastTheirSkipRank()
	{
		string data = NewGame();
		// Each rank needs 1 star. Below, the rank is written straight into m_currentRank.
		RankManager ranks = Ranks(1, 1, 1, 1);
		TutorialManager tutorials = new GameObject("TutorialManager").AddComponent<TutorialManager>();
		tutorials.pageSets = new[]
		{
			new TutorialManager.PageSet { name = "intro", rank = 1 },
			new TutorialManager.PageSet { name = "tricks", rank = 2, skipRank = 3 },
			new TutorialManager.PageSet { name = "boosters", rank = 4 },
		};
		FieldInfo rank = typeof(RankManager).GetField("m_currentRank", All);

		// Only "intro" is due at rank 1. "tricks" needs rank 2.
		Assert.Equal(new[] { "intro" }, tutorials.GetPageSetsToShow().ConvertAll(s => s.name));
		tutorials.MarkPageSetViewed(tutorials.pageSets[0]);
		Assert.False(tutorials.HasUnviewedPageSets());

		// Ranked past "tricks" without seeing it: it is skipped, "boosters" is not yet due.
		rank.SetValue(ranks, 3);
		tutorials.UpdateSkippedPageSets();
		Assert.False(tutorials.HasUnviewedPageSets());
		rank.SetValue(ranks, 4);
		Assert.Equal(new[] { "boosters" }, tutorials.GetPageSetsToShow().ConvertAll(s => s.name));
		SaveGameManager.Save();

		NewGame(data);
		tutorials = new GameObject("TutorialManager").AddComponent<TutorialManager>();
		tutorials.pageSets = new[] { new TutorialManager.PageSet { name = "intro" }, new TutorialManager.PageSet { name = "tricks" }, new TutorialManager.PageSet { name = "boosters" } };
		// The skipped "tricks" is saved as viewed along with "intro".
		Assert.Equal(new[] { "intro", "tricks" }, tutorials.GetViewedPageSets().ConvertAll(s => s.name));
	}

	[Fact]
	public void CommentatorSaysLinesInTurnAndItemCommentsByRunInterval()
	{
		NewGame();
		Ranks(10);
		GameObject screens = new GameObject("GUIScreenManager");
		// Kept inactive so its Awake does not run. The instance is assigned by hand.
		screens.SetActive(false);
		GUIScreenManager.Instance = screens.AddComponent<GUIScreenManager>();
		GameObject pieceObject = new GameObject("Commentator");
		pieceObject.SetActive(false);
		GUIPiece_Commentator commentator = pieceObject.AddComponent<GUIPiece_Commentator>();
		// Placeholders are filled before activation so the piece finds them when it starts.
		Engine.FillPlaceholders(pieceObject);
		pieceObject.SetActive(true);
		CommentManager comments = new GameObject("CommentManager").AddComponent<CommentManager>();
		UILabel label = comments.messageLabel = new GameObject("label").AddComponent<UILabel>();
		CommentMessage late = new CommentMessage { term = "LATE", delay = 0.5f, duration = 1f };
		CommentMessage next = new CommentMessage { term = "NEXT", duration = 1f };
		CommentMessage cancelled = new CommentMessage { term = "CANCELLED" };
		int hides = 0;
		commentator.Hiding += () => hides++;
		Engine.Frame();

		// A line waits for its delay; one that follows at once keeps the commentator up.
		comments.ShowMessage(late);
		// "CANCELLED" is queued and then cancelled before its turn, so it is never shown.
		comments.ShowMessage(cancelled);
		comments.ShowMessage(next);
		comments.CancelMessage(cancelled);
		Engine.RunFrames(20);
		// 20 frames (about 0.33 s) are still inside LATE's 0.5 s delay. After 35 (about 0.58 s) it
		// shows.
		Assert.False(commentator.IsShowing);
		Engine.RunFrames(15);
		Assert.True(commentator.IsShowing);
		Assert.Equal("LATE", label.text);
		// LATE's 1 s ends and NEXT follows with no hide in between.
		Engine.RunFrames(62);
		Assert.True(commentator.IsShowing);
		Assert.Equal("NEXT", label.text);
		Assert.Equal(0, hides);
		Engine.RunFrames(62);
		// NEXT's 1 s has run out and nothing follows, so the commentator goes down.
		Assert.False(commentator.IsShowing);

		// The worn item's comments take turns, each on the runs its interval allows.
		Item hat = Asset<Item>("hat");
		hat.comments = new List<Comment>
		{
			new Comment { runInterval = 1, messages = new[] { new CommentMessage { term = "EVERY_RUN", duration = 0.1f } } },
			new Comment { runInterval = 3, messages = new[] { new CommentMessage { term = "THIRD_RUN", duration = 0.1f } } },
		};
		Items(new ItemSet { name = "costume", canEquipItems = true, items = new Item[] { hat } });
		comments.SyncComments();
		List<string> said = new List<string>();
		for (int run = 0; run < 3; ++run)
		{
			// Runs 1 and 2 give EVERY_RUN. Run 3 gives THIRD_RUN, whose interval of 3 now allows
			// it.
			comments.IncrementRuns();
			Engine.RunFrames(2);
			said.Add(label.text);
			// 60 frames let the 0.1 s line end before the next run.
			Engine.RunFrames(60);
		}
		Assert.Equal(new[] { "EVERY_RUN", "EVERY_RUN", "THIRD_RUN" }, said);
	}

	[Fact]
	public void PickedUpTrickShotIsOfferedInRealTimeUntilTheRunStops()
	{
		NewGame();
		RunningMission(false);
		GameObject timerObject = new GameObject("TrickShotTimer");
		timerObject.SetActive(false);
		GUIPiece_GameTrickShotTimer timer = timerObject.AddComponent<GUIPiece_GameTrickShotTimer>();
		timer.showSoundDelay = 100f;
		Engine.FillPlaceholders(timerObject);
		timerObject.SetActive(true);
		TrickShotManager shots = new GameObject("TrickShotManager").AddComponent<TrickShotManager>();
		Collectable_Coin pickup = Engine.CreatePrefab("camera").AddComponent<Collectable_Coin>();
		// The pickup is told apart from coins only by its category.
		pickup.category = shots.pickupCategory;
		Collectable_Coin coin = Engine.CreatePrefab("coin").AddComponent<Collectable_Coin>();
		coin.category = "coin";
		Engine.Frame();

		Collectable.OnPlayerCollect(null, coin);
		Assert.Equal(TrickShotManager.State.Hidden, shots.CurrentState);
		Collectable.OnPlayerCollect(null, pickup);
		Assert.Equal(TrickShotManager.State.Offering, shots.CurrentState);
		Assert.True(timer.IsShowing);

		// The offer runs on while the game is paused; another pickup does not restart it.
		Time.timeScale = 0f;
		// With timeScale 0, 60 frames still advance the offer timer to 1 s.
		Engine.RunFrames(60);
		Collectable.OnPlayerCollect(null, pickup);
		// A restart would have reset the timer, so 1 s shows the second pickup did not restart it.
		Assert.Equal(1f, shots.OfferingTimer, 2);

		// No photo outside a running mission; a stopped run drops the offer.
		shots.TakePauseTrickShot();
		Assert.Equal(TrickShotManager.State.Offering, shots.CurrentState);
		Mission.Stopped();
		Assert.Equal(TrickShotManager.State.Hidden, shots.CurrentState);
		Assert.True(timer.IsHiding);
	}
}
