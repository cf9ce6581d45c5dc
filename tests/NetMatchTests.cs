using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Xunit;

// The engine stand-in is one global state (objects, frames, coroutines): tests that drive it
// cannot run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Matches on the stand-in match server: clients join and relay powerups; the blackboard drives the net screens.</summary>
public class NetMatchTests
{
	/// <summary>
	/// Checks the condition before each frame, so it returns without a frame if it already holds.
	/// It fails the test after 10 seconds of wall-clock time, while NewProcess.RunUntil counts
	/// frames and returns false instead.
	/// </summary>
	static void RunUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.Elapsed.TotalSeconds < 10, "timed out");
			Engine.Frame();
		}
	}

	[Fact]
	public void TwoClientsJoinAndAPowerupUsedOnOneReachesIt()
	{
		// Clears engine state left by another test. Unlike NewProcess.Reset, it leaves the game's
		// statics as they are.
		Engine.Reset();
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			PlayerPrefs.SetString(NetClient.ServerAddressKey, server.BaseUrl);
			NetServer host = new GameObject("server").AddComponent<NetServer>();
			host.Host("GAME1");
			RunUntil(() => host.IsRunning);

			NetClient ann = new GameObject("ann").AddComponent<NetClient>();
			NetClient bob = new GameObject("bob").AddComponent<NetClient>();
			int ready = 0;
			ann.Ready += () => ready++;
			bob.Ready += () => ready++;
			Assert.True(ann.Connect("GAME1", "Ann", "avatar_a"));
			Assert.True(bob.Connect("GAME1", "Bob", "avatar_b"));
			// Waits until each client's own blackboard lists both players, which is more than
			// being connected.
			RunUntil(() => ann.ClientBlackboard.Players.Count == 2 && bob.ClientBlackboard.Players.Count == 2);

			// Each client's Ready fired exactly once by the time both player lists were complete.
			Assert.Equal(2, ready);
			Assert.True(ann.IsConnected && bob.IsConnected);
			int annUID = ann.ClientBlackboard.GetLocalPlayer().uid;
			int bobUID = bob.ClientBlackboard.GetLocalPlayer().uid;
			Assert.NotEqual(annUID, bobUID);
			foreach (NetClient client in new[] { ann, bob })
			{
				Assert.Equal("Ann", client.ClientBlackboard.FindPlayerByUID(annUID).displayName);
				Assert.Equal("Bob", client.ClientBlackboard.FindPlayerByUID(bobUID).displayName);
				Assert.Equal(BlackboardScreenState.Lobby, client.ClientBlackboard.ScreenState);
			}

			List<BlackboardMessage> annReceived = new List<BlackboardMessage>();
			List<BlackboardMessage> bobReceived = new List<BlackboardMessage>();
			ann.BlackboardMessageReceived += m => annReceived.Add(m);
			bob.BlackboardMessageReceived += m => bobReceived.Add(m);
			// A handler that throws is logged; Bob's sync goes on (his screen state below reaches Ann).
			bob.BlackboardMessageReceived += m => { throw new InvalidOperationException("handler"); };

			// Ann picks up a slap and uses it on Bob.
			Powerup slap = new GameObject("Powerup_Slap").AddComponent<Powerup>();
			// The GameObject's name is what arrives as powerupName and as the message's
			// dataString.
			ann.ClientBlackboard.SetPowerupPickedUp(slap);
			// Using the powerup only after Bob's copy of Ann shows it keeps the use behind the
			// pickup's sync.
			RunUntil(() => bob.ClientBlackboard.FindPlayerByUID(annUID).powerupName == "Powerup_Slap");
			ann.ClientBlackboard.SetPowerupUsed(bobUID);
			RunUntil(() => bobReceived.Count == 1);

			Assert.Equal(BlackboardMessageType.ApplyPowerup, bobReceived[0].type);
			Assert.Equal("Powerup_Slap", bobReceived[0].dataString);
			// dataInt carries the uid of the player who used the powerup.
			Assert.Equal(annUID, bobReceived[0].dataInt);
			Assert.Empty(annReceived);
			// Using the powerup clears the user's powerupName to the empty string.
			Assert.Equal(string.Empty, ann.ClientBlackboard.GetLocalPlayer().powerupName);

			// The match follows a screen state one player sets; shutting it down disconnects both.
			bob.ClientBlackboard.SetScreenState(BlackboardScreenState.Loading);
			RunUntil(() => ann.ClientBlackboard.ScreenState == BlackboardScreenState.Loading);
			List<NetDisconnectReason> reasons = new List<NetDisconnectReason>();
			// The handlers are attached before Shutdown so that neither client's disconnect is
			// missed.
			ann.Disconnected += r => reasons.Add(r);
			bob.Disconnected += r => reasons.Add(r);
			host.Shutdown();
			RunUntil(() => reasons.Count == 2);
			Assert.All(reasons, r => Assert.Equal(NetDisconnectReason.ServerShutdown, r));
			Assert.False(ann.IsConnected || bob.IsConnected);
		}
	}

	[Fact]
	public void TheHostsShutdownDuringTheMatchOpensTheDisconnectedScreen()
	{
		// No Engine.Reset is needed here, because StartGame resets the engine and the game's
		// statics through NewProcess.Reset.
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			NewProcess.StartGame(server, System.IO.TextWriter.Null);

			// The host and client are the singletons of the started game, not objects created by
			// this test.
			NetServer host = Singleton<NetServer>.Instance;
			host.Host("GAME2");
			// NewProcess.RunUntil gives up after 3000 frames of 1/60 s and returns false, so each
			// wait is asserted.
			Assert.True(NewProcess.RunUntil(() => host.IsRunning));
			NetClient client = Singleton<NetClient>.Instance;
			Assert.True(client.Connect("GAME2", "Ann", "avatar_male"));
			Assert.True(NewProcess.RunUntil(() => client.IsConnected));

			// The blackboard moving to Loading starts the match's mission.
			client.ClientBlackboard.SetScreenState(BlackboardScreenState.Loading);
			Assert.True(NewProcess.RunUntil(() => Mission.Instance is Mission_MultiplayerChallengeAttack && Mission.Instance.IsRunning && GUIScreen.Get<GUIScreen_Game>().IsOpen && !GUIScreenManager.IsBlocked));

			host.Shutdown();
			Assert.True(NewProcess.RunUntil(() => GUIScreen.Get<GUIScreen_GameNetDisconnected>().IsOpen));
			Assert.False(client.IsConnected);
			// Leaves the engine reset after the full game has run.
			Engine.Reset();
		}
	}
}
