using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>A match from the start: hosted and joined, played through a round, a powerup and a speech message, to the podium and home.</summary>
public class HostMatchTests
{
	StandIn.StandInServer m_server;
	int m_bobUID;
	readonly Stopwatch m_bobClock = Stopwatch.StartNew();
	readonly JArray m_bobMessages = new JArray();

	/// <summary>Bob, the other player, talks to the match stand-in as a second game would.</summary>
	JObject Bob(string path, JObject body)
	{
		body["gameCode"] = "GAME";
		body["uid"] = m_bobUID;
		body["player"] = new JObject { ["displayName"] = "Bob", ["avatarName"] = "avatar_female" };
		using (HttpClient http = new HttpClient())
		{
			string answer = http.PostAsync(m_server.BaseUrl + path, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
			return JObject.Parse(answer);
		}
	}

	/// <summary>Frames at about real time, since the match's clocks are the server's; Bob syncs now and then.</summary>
	bool RunUntil(Func<bool> done)
	{
		return NewProcess.RunUntil(() =>
		{
			Thread.Sleep(2);
			if (m_bobUID != 0 && m_bobClock.ElapsedMilliseconds > 300)
			{
				m_bobMessages.Merge(Bob("/match/sync", new JObject())["messages"]);
				m_bobClock.Restart();
			}
			return done();
		});
	}

	[Fact]
	public void TwoPlayersHostAndJoinAMatchAndPlayItToThePodium()
	{
		using (m_server = new StandIn.StandInServer())
		{
			NewProcess.StartGame(m_server, TextWriter.Null);
			NetClient client = Singleton<NetClient>.Instance;
			NetServer host = Singleton<NetServer>.Instance;
			string name = SaveGameManager.LocalPlayerName;

			// A wrong code is refused; the hosted one is joined, by Bob too.
			NetDisconnectReason? refused = null;
			client.Disconnected += reason => refused = reason;
			Assert.True(client.Connect("WRONG", name, SaveGameManager.LocalPlayerAvatar.name));
			Assert.True(RunUntil(() => refused != null));
			Assert.Equal(NetDisconnectReason.MatchNotFound, refused);
			host.Host("GAME");
			Assert.True(RunUntil(() => host.IsRunning));
			Assert.True(client.Connect("GAME", name, SaveGameManager.LocalPlayerAvatar.name));
			m_bobUID = (int)Bob("/match/join", new JObject())["uid"];

			// The board moved to loading starts the match's mission; both players show in the points piece.
			StandIn.MatchService match = m_server.Service<StandIn.MatchService>();
			match.SetBoardValue("GAME", "enablePowerups", true);
			match.SetBoardValue("GAME", "missionStartTime", match.GetTime("GAME"));
			match.SetBoardValue("GAME", "screenState", (int)BlackboardScreenState.Loading);
			Assert.True(RunUntil(() => Mission.Instance is Mission_MultiplayerChallengeAttack && GUIScreen.Get<GUIScreen_Game>().IsOpen && !GUIScreenManager.IsBlocked));
			match.SetBoardValue("GAME", "screenState", (int)BlackboardScreenState.Game);
			GUIPiece_GameNetPoints points = GUIPiece.Get<GUIPiece_GameNetPoints>();
			Assert.True(RunUntil(() => points.FindPlayer(m_bobUID) && points.FindPlayer(client.ClientBlackboard.LocalPlayerUID)));
			Assert.Equal("Bob", points.FindPlayer(m_bobUID).PlayerName);
			Assert.Equal(name, points.FindPlayer(client.ClientBlackboard.LocalPlayerUID).PlayerName);

			// A round shows with its timer running down.
			match.SetBoardValue("GAME", "challengeEndTime", match.GetTime("GAME") + 10);
			match.SetBoardValue("GAME", "challengeName", "flips");
			GUIPiece_GameChallengeAttack attack = GUIPiece.Get<GUIPiece_GameChallengeAttack>();
			Assert.True(RunUntil(() => attack.IsShowing && attack.challengeElement.Challenge && attack.challengeElement.Challenge.name == "flips" && attack.timerSprite.fillAmount < 0.99f));

			// Bob says something.
			match.SendMessage("GAME", (byte)BlackboardMessageType.Speech, "HELLO", string.Empty, m_bobUID);
			GUISpeechBubble bubble = points.FindPlayer(m_bobUID).GetComponent<GUISpeechBubble>();
			Assert.True(RunUntil(() => bubble.transition.IsShowing));
			Assert.Equal("HELLO", bubble.label.text);

			// A powerup picked up on the slope and used reaches Bob.
			GUIPiece_GamePowerup powerup = GUIPiece.Get<GUIPiece_GamePowerup>();
			Assert.True(RunUntil(() =>
			{
				if (powerup.powerupIcon.spriteName != string.Empty)
					UICamera.Press(powerup.powerupButton.gameObject);
				return m_bobMessages.Any(m => Convert.FromBase64String((string)m["data"])[0] == (byte)BlackboardMessageType.ApplyPowerup);
			}));

			// The round's points show and close: the challenge's attention closes with them.
			GUIScreen_GameNetChallengeResult result = GUIScreen.Get<GUIScreen_GameNetChallengeResult>();
			GUITransition attention = GUIPiece.Get<GUIPiece_GameNetChallenge>().attentionTransition;
			match.SetBoardValue("GAME", "screenState", (int)BlackboardScreenState.Points);
			Assert.True(RunUntil(() => result.IsOpen && attention.IsShowing));
			Assert.True(RunUntil(() => GUIScreen.Get<GUIScreen_Game>().IsOpen && !GUIScreenManager.IsBlocked));
			Assert.False(attention.IsShowing);
			match.SetBoardValue("GAME", "screenState", (int)BlackboardScreenState.Game);
			Assert.True(RunUntil(() => client.ClientBlackboard.ScreenState == BlackboardScreenState.Game));

			// The match ends during the transition to the round's points: the podium shows the server's placements.
			match.SetPlayerValue("GAME", m_bobUID, "gamePlacement", 1);
			match.SetPlayerValue("GAME", client.ClientBlackboard.LocalPlayerUID, "gamePlacement", 2);
			match.SetBoardValue("GAME", "screenState", (int)BlackboardScreenState.Points);
			Assert.True(RunUntil(() => GUIScreen.Get<GUIScreen_GameNetChallengeResult>().IsOpen && GUIScreenManager.IsBlocked));
			match.SetBoardValue("GAME", "screenState", (int)BlackboardScreenState.Lobby);
			GUIScreen_GameNetPodium podium = GUIScreen.Get<GUIScreen_GameNetPodium>();
			Assert.True(RunUntil(() => podium.IsOpen && !GUIScreenManager.IsBlocked));
			Assert.Equal(new[] { "Bob", name }, Enumerable.Range(0, 2).Select(i => podium.playerPlacementList.GetElementAt<GUIElement_GameNetPodiumPlacement>(i).nameLabel.text));

			// Home leaves the match for the title.
			UICamera.Press(podium.homeButton.gameObject);
			Assert.True(RunUntil(() => GUIScreen.Get<GUIScreen_TitleLoad>().IsOpen));
			Assert.False(client.IsConnected || points.IsShowing);
			Engine.Reset();
		}
	}
}
