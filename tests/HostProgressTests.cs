using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start's progress and shop: challenges and the rank, the shop, boosters and the credits.</summary>
public class HostProgressTests
{
	const float FrameTime = 1f / 60f;

	[Fact]
	public void ARunCompletesChallengesAndTheRankScreenRaisesTheRankAndGivesItsReward()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			NewProcess.StartGame(server, new StringWriter());
			PlayIntroRun(900);

			// Three of the mission's challenges are done: three stars, one past rank 2's two.
			GUIScreen_Rank rank = GUIScreen.Get<GUIScreen_Rank>();
			Assert.Equal("2", rank.rankLabel.text);
			Assert.Equal("1/4", rank.starsLabel.text);
			Assert.Equal(3, ChallengeManager.Instance.TotalCurrentStars);
			Assert.True(ItemManager.Instance.GetItem("costume_king").Unlocked);

			// With three stars the mission's next starting mount is the next rank screen's reward.
			Assert.True(TakeGiftAndContinue());
			Assert.True(NewProcess.RunUntil(() => rank.IsOpen && !GUIScreenManager.IsBlocked));
			Assert.Equal(1, rank.objectiveList.ElementCount);
			Assert.True(TakeGiftAndContinue());
			Assert.Equal("running_start", PlayerPrefs.GetString(Mission.Instance.SelectedStartingMountKey));
			Engine.Reset();
		}
	}

	[Fact]
	public void TheShopSellsForCoinsAndRefusesWhatCostsMoreAndWhatTheStoreSells()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			OpenShopWithCoins(server, 1000);

			// Bought and equipped, with the avatar that goes with it.
			int coins = SaveGameManager.Coins;
			TapItem("costume_ninja");
			UICamera.Press(GUIScreen.Get<GUIScreen_HubShop>().itemPedestal.buyButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => ItemManager.Instance.GetItemSet("costume").EquippedItem.name == "costume_ninja"));
			Assert.Equal(coins - 300, SaveGameManager.Coins);
			Assert.Equal("avatar_ninja", ItemManager.Instance.GetItemSet("avatar").EquippedItem.name);

			// Too dear: the prompt to get coins instead.
			Engine.RunFrames(300, FrameTime);
			TapItem("costume_yeti");
			UICamera.Press(GUIScreen.Get<GUIScreen_HubShop>().itemPedestal.buyButton.gameObject);
			Engine.RunFrames(60, FrameTime);
			Assert.False(ItemManager.Instance.GetItem("costume_yeti").Unlocked);
			Assert.True(GUIPiece.Get<GUIPiece_HubGetCoins>().IsShowing);
			Assert.Equal(coins - 300, SaveGameManager.Coins);

			// The store is unpaid: its products are refused, and it offers no restore.
			GUIPiece.Get<GUIPiece_HubGetCoins>().Hide();
			TapTab("tab_store");
			TapItem("coin_pack");
			UICamera.Press(GUIScreen.Get<GUIScreen_HubShop>().itemPedestal.buyProductButton.gameObject);
			Engine.RunFrames(60, FrameTime);
			Assert.Equal("IAP is not supported on this device", GUIScreen.Get<GUIScreen_HubShop>().errorLabel.text);
			Assert.False(GUIScreen.Get<GUIScreen_HubShop>().restoreTransactionsButton.gameObject.activeSelf);
			Assert.Equal(coins - 300, SaveGameManager.Coins);
			Engine.Reset();
		}
	}

	[Fact]
	public void ABoosterBoughtIsOfferedWhenTheGameLoadsAndAppliesInTheRun()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			OpenShopWithCoins(server, 1000);
			TapTab("tab_boosters");
			TapItem("booster_magnet");
			UICamera.Press(GUIScreen.Get<GUIScreen_HubShop>().itemPedestal.buyButton.gameObject);
			Engine.RunFrames(60, FrameTime);
			Assert.Equal(1, ((Item_Booster)ItemManager.Instance.GetItem("booster_magnet")).CurrentCount);

			// A second start, with no interstitial before the load: the load screen, with the
			// booster, stays up past the go button's press until the player spawns.
			NewProcess.StartAgain(server);
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Title>().IsOpen && !GUIScreenManager.IsBlocked));
			Press(GUIPiece.Get<GUIPiece_CommonGoButton>().button.gameObject);
			Assert.False(GUIScreen.Get<GUIScreen_GameRestart>().IsOpen);
			GUIElement_GameBooster booster = null;
			Assert.True(NewProcess.RunUntil(() => !GUIScreenManager.IsBlocked && (booster = Object.FindObjectsOfType<GUIElement_GameBooster>().FirstOrDefault()) != null));
			Assert.True(GUIScreen.Get<GUIScreen_GameLoad>().IsOpen);
			Assert.Equal("booster_magnet", booster.BoosterItem.name);
			UICamera.Press(booster.button.gameObject);

			// The magnet lasts its time, and the modifier it carries adds to the player's speed.
			Assert.True(NewProcess.RunUntil(() => Item_Booster.Instance && Player.Instance));
			Engine.RunFrames(2, FrameTime);
			Assert.Equal(40f, Player.Instance.Actor.basePhysics.maxSpeed.Value);
			Assert.Equal(0, ((Item_Booster)ItemManager.Instance.GetItem("booster_magnet")).CurrentCount);
			Assert.True(NewProcess.RunUntil(() => !Item_Booster.Instance));
			Assert.Equal(30f, Player.Instance.Actor.basePhysics.maxSpeed.Value);
			Engine.Reset();
		}
	}

	[Fact]
	public void TheSecondChanceCostsItsCoinsAndIsNotSoldToAPlayerWithFewer()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			NewProcess.StartGame(server, new StringWriter());
			PlayIntroRun(900);
			PassRankScreens();

			// From rank 2 the dead screen offers the second chance at its cost; fewer coins can't buy it.
			GUIScreen_GameDead dead = TapSecondChance();
			Assert.Equal("100", dead.boosterCostLabel.text);
			Assert.True(SaveGameManager.Coins < 100);
			Assert.False(dead.buyBoosterButton.gameObject.activeSelf);
			Press(dead.cancelButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_GameOver>().IsOpen));

			// With the coins, on the next start, buying it takes them and puts the skier back on its skis.
			NewProcess.StartAgain(server);
			PassRankScreens();
			SaveGameManager.AddCoins(500, "test-coins");
			dead = TapSecondChance();
			int coins = SaveGameManager.Coins;
			Assert.True(dead.buyBoosterButton.gameObject.activeSelf);
			Press(dead.buyBoosterButton.gameObject);
			Assert.Equal(coins - 100, SaveGameManager.Coins);
			Assert.Equal("skier", Player.Instance.Category);
			Engine.Reset();
		}
	}

	[Fact]
	public void WithEveryStarTheCreditsMissionRunsAndEndsOnTheCredits()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			StringWriter log = new StringWriter();
			NewProcess.StartGame(server, log);
			PlayIntroRun(300);
			PassRankScreens();

			ChallengeManager.Instance.DebugCompleteAll();
			Assert.True(NewProcess.RunUntil(() => Mission.Instance.name == "mission_credits" && GUIScreen.Get<GUIScreen_Game>().IsOpen));

			// The credits' run ends when the threat catches the player: on the credits, not game over.
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_GameCredits>().IsOpen && !GUIScreenManager.IsBlocked, 6000));
			UICamera.Press(GUIScreen.Get<GUIScreen_GameCredits>().homeButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_Title>()) && Mission.Instance.name == "mission_mountain"));
			Assert.DoesNotContain("open GUIScreen_GameOver", log.ToString());
			Engine.Reset();
		}
	}

	[Fact]
	public void AnAdGiftGrantsItsCoinsOnce()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			NewProcess.StartGame(server, new StringWriter());
			PlayIntroRun(900);
			PassRankScreens();

			// From rank 2 the title offers its gift ad; the video watched, the gift is coins.
			GUIScreen_Title title = GUIScreen.Get<GUIScreen_Title>();
			Assert.True(NewProcess.RunUntil(() => title.adButton.gameObject.activeInHierarchy));
			int coins = SaveGameManager.Coins;
			Press(title.adButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_HubGift>().IsOpen && !GUIScreenManager.IsBlocked));
			Press(GUIScreen.Get<GUIScreen_HubGift>().watchVideoButton.gameObject);
			Assert.True(NewProcess.RunUntil(() => GUIPiece.Get<GUIPiece_Gift>().giftButton.gameObject.activeInHierarchy));
			Assert.True(TakeGiftAndContinue(GUIScreen.Get<GUIScreen_HubGift>()));
			Assert.Contains(SaveGameManager.Coins - coins, new[] { 100, 250, 500 });

			// Once: the next gift waits for its time, so the title offers none; the gift's background
			// is gone, so the hub's way in shows again.
			Assert.True(NewProcess.RunUntil(() => title.IsOpen && !GUIScreenManager.IsBlocked));
			Engine.RunFrames(300, FrameTime);
			Assert.False(title.adButton.gameObject.activeInHierarchy);
			Assert.True(GUIWorldHub.Instance.hubButton.activeInHierarchy);
			Assert.False(GiftManager.Instance.IsGiftAdAvailable(title.adZoneId));
			Engine.Reset();
		}
	}

	//---------------------------------------------------------------------

	/// <summary>
	/// The intro's choices, then its run for the frames given, left from the pause screen.
	/// </summary>
	static void PlayIntroRun(int frames)
	{
		NewProcess.PlayIntro(60);
		Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Game>().IsOpen));
		Engine.RunFrames(frames, FrameTime);
		NewProcess.Pause();
		UICamera.Press(GUIScreen.Get<GUIScreen_GamePause>().homeButton.gameObject);
		Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Rank>().IsOpen && !GUIScreenManager.IsBlocked));
	}

	/// <summary>
	/// Opens the gift the rank screen shows, then continues; true once the rank screen is left.
	/// </summary>
	static bool TakeGiftAndContinue(GUIScreen screen = null)
	{
		GUIScreen_Rank rank = GUIScreen.Get<GUIScreen_Rank>();
		screen = screen ?? rank;
		if (!screen.IsOpen)
			return false;
		UICamera.Press(GUIPiece.Get<GUIPiece_Gift>().giftButton.gameObject);
		Engine.RunFrames(300, FrameTime);
		UICamera.Press(GUIPiece.Get<GUIPiece_Gift>().continueButton.gameObject);
		Engine.RunFrames(300, FrameTime);
		if (screen == rank)
			UICamera.Press(rank.continueButton.gameObject);
		return NewProcess.RunUntil(() => !screen.IsOpen, 600);
	}

	/// <summary>
	/// A run from the title until the threat catches the player, then the dead screen's second chance tapped.
	/// </summary>
	static GUIScreen_GameDead TapSecondChance()
	{
		UICamera.Press(GUIPiece.Get<GUIPiece_CommonGoButton>().button.gameObject);
		GUIElement_GameBooster booster = null;
		Assert.True(NewProcess.RunUntil(() => !GUIScreenManager.IsBlocked && GUIScreen.Get<GUIScreen_GameDead>().IsOpen
			&& (booster = Object.FindObjectsOfType<GUIElement_GameBooster>().FirstOrDefault(b => b.BoosterItem.name == "second_chance")) != null, 6000));
		Press(booster.button.gameObject);
		return GUIScreen.Get<GUIScreen_GameDead>();
	}

	static void PassRankScreens()
	{
		for (int i = 0; i < 5 && NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Title>().IsOpen || (GUIScreen.Get<GUIScreen_Rank>().IsOpen && !GUIScreenManager.IsBlocked)); i++)
			if (!TakeGiftAndContinue())
				break;
		Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Title>().IsOpen && !GUIScreenManager.IsBlocked));
	}

	static void OpenShopWithCoins(StandIn.StandInServer server, int coins)
	{
		NewProcess.StartGame(server, new StringWriter());
		PlayIntroRun(300);
		PassRankScreens();
		SaveGameManager.AddCoins(coins, "test-coins");
		Press("hubButton");
		Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_Hub>().IsOpen && !GUIScreenManager.IsBlocked));
		Press("shopObject");
		Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_HubShop>().IsOpen && !GUIScreenManager.IsBlocked));
		Engine.RunFrames(60, FrameTime);
	}

	static void Press(string name)
	{
		Press(GameObject.Find(name));
	}

	static void Press(GameObject go)
	{
		UICamera.Press(go);
		Engine.RunFrames(60, FrameTime);
	}

	static void TapItem(string name)
	{
		UICamera.Press(Object.FindObjectsOfType<GUIElement_ShopItem>().First(e => e.Item && e.Item.name == name).button.gameObject);
		Engine.RunFrames(120, FrameTime);
	}

	static void TapTab(string icon)
	{
		UICamera.Press(Object.FindObjectsOfType<GUIElement_ShopTab>().First(e => e.iconSprite.spriteName == icon).button.gameObject);
		Engine.RunFrames(90, FrameTime);
	}
}
