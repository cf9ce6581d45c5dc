/*
 * Drives the game's GUI through whole frames after starting it against a StandInServer. A deep
 * link opens the support screen, and its send button posts a message to the online service. A
 * screen is forced while a push still blocks the manager, the rank screen finalises a saved
 * challenge, and a touch drag is clamped and then springs back. Each test that starts the game
 * calls Engine.Reset before its server is disposed; the drag test needs no server and resets
 * first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The screens and widgets the GUI issue added, run in the start's scene.</summary>
public class GuiTests
{
	/// <summary>
	/// Shared start for the tests that need a server: the game boots against a new server with its
	/// log discarded into TextWriter.Null. The caller owns the returned server and must dispose it,
	/// as each using block does.
	/// </summary>
	static StandIn.StandInServer StartGame()
	{
		StandIn.StandInServer server = new StandIn.StandInServer();
		NewProcess.StartGame(server, TextWriter.Null);
		return server;
	}

	[Fact]
	public void SupportLinkRepliesToItsTicketThroughTheOnlineQueue()
	{
		using (StandIn.StandInServer server = StartGame())
		{
			GUIScreen_HubSupport support = GUIScreen.Get<GUIScreen_HubSupport>();
			// The link alone must bring the support screen up; 60 frames of 1/60 s give its
			// transition one simulated second before CurrentScreen is checked.
			DeepLink.CreateFromUrl("support://T-42").Open();
			Engine.RunFrames(60, 1f / 60f);
			Assert.Same(support, GUIScreenManager.CurrentScreen);

			// Pressing send while the message input is still empty must not reach the server, so
			// the service's Tickets list stays empty.
			UICamera.Press(support.sendButton.gameObject);
			Engine.RunFrames(60, 1f / 60f);
			Assert.Empty(server.Service<StandIn.OnlineService>().Tickets);

			support.messageInput.value = "the lift is stuck";
			UICamera.Press(support.sendButton.gameObject);
			Engine.RunFrames(120, 1f / 60f);
			// Single also proves exactly one message was stored, so the earlier empty press added
			// none.
			var ticket = server.Service<StandIn.OnlineService>().Tickets.Single();
			Assert.Equal("T-42", (string)ticket["ticket_id"]);
			Assert.Equal("the lift is stuck", (string)ticket["body"]);
			// A successful send clears the input field.
			Assert.Equal(string.Empty, support.messageInput.value);
			Engine.Reset();
		}
	}

	[Fact]
	public void AScreenForcedDuringATransitionOpensOnceItEnds()
	{
		using (StandIn.StandInServer server = StartGame())
		{
			// Waits for the start-up transitions to end so the push below is the one that blocks
			// the manager; start-up exceptions are cleared so only those from the push and the
			// force are counted.
			Assert.True(NewProcess.RunUntil(() => !GUIScreenManager.IsBlocked));
			Engine.Exceptions.Clear();
			Assert.True(GUIScreenManager.PushScreen<GUIScreen_HubSupport>());
			// ForceSetScreen is called while the push's transition still runs; once the manager
			// unblocks, the promo screen must be the one open and the support screen closed, with
			// no exception raised.
			Assert.True(GUIScreenManager.ForceSetScreen<GUIScreen_Promo>());
			Assert.True(NewProcess.RunUntil(() => !GUIScreenManager.IsBlocked));
			Assert.True(GUIScreen.Get<GUIScreen_Promo>().IsOpen);
			Assert.False(GUIScreen.Get<GUIScreen_HubSupport>().IsOpen);
			Assert.Empty(Engine.Exceptions);
			Engine.Reset();
		}
	}

	[Fact]
	public void RankScreenFinalisesCompletedObjectivesOnce()
	{
		using (StandIn.StandInServer server = StartGame())
		{
			// A challenge of the main mission, completed in a run: its best count is in the save game.
			Mission mission = Singleton<MissionManager>.Instance.mainMissions[0];
			// A backflip challenge is built in code under the first main mission, with empty
			// requirements and one reward star, and its saved value of 1 makes it completed; until
			// it is finalised the rank screen cannot be skipped.
			GameObject challengeObject = new GameObject("backflips");
			challengeObject.transform.SetParent(mission.transform, false);
			Challenge_Backflip challenge = challengeObject.AddComponent<Challenge_Backflip>();
			challenge.backflipRequirements = new Challenge_Backflip.BackflipRequirements();
			challenge.rewardStars = 1;
			challenge.countRequirements = new Challenge_Count.CountRequirements();
			mission.challenges.Add(challenge);
			SaveGameManager.SetChallengeValue(challenge.name, 1);
			Assert.False(GUIScreen_Rank.CanSkipScreen());

			// Showing the rank screen finalises the challenge, after which the screen may be
			// skipped and its single star counts toward the current rank.
			GUIScreen_Rank.Show();
			Engine.RunFrames(60, 1f / 60f);
			Assert.True(GUIScreen.Get<GUIScreen_Rank>().IsOpen);
			Assert.True(challenge.IsFinalised);
			Assert.True(GUIScreen_Rank.CanSkipScreen());
			Assert.Equal(1, Singleton<RankManager>.Instance.StarsForCurrentRank);
			Engine.Reset();
		}
	}

	[Fact]
	public void TouchDragStaysWithinLimitsAndReturnsWhenReleased()
	{
		// Reset runs first because this test builds its own object without starting the game.
		Engine.Reset();
		GUITouchInteraction touch = new GameObject("touch").AddComponent<GUITouchInteraction>();
		// X is clamped to -100..100 and returns to its default when released; Y has no limit set
		// here and keeps its value.
		touch.DragX.limit = new FloatRange(-100f, 100f);
		touch.DragY.returnToDefault = false;

		// A drag of (250, 40) leaves X at its limit of 100 and Y at the full 40.
		UICamera.Drag(touch.gameObject, new Vector2(250f, 40f));
		Assert.Equal(100f, (float)touch.DragX);
		Assert.Equal(40f, (float)touch.DragY);

		Engine.RunFrames(120, 1f / 60f);
		// After two simulated seconds X is back to 0 to two decimal places while Y is still 40,
		// since returnToDefault is off for Y.
		Assert.Equal(0f, (float)touch.DragX, 2);
		Assert.Equal(40f, (float)touch.DragY);

		// Reset brings Y to 0 even though Y never returns on its own.
		touch.Reset();
		Assert.Equal(0f, (float)touch.DragY);
	}
}
