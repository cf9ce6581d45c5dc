// The start's match: typed commands that host a match under a code and join one, as a lobby
// would, through the game's own NetServer and NetClient with the saved player name and avatar;
// and the match's content (a challenge on the match mission, the powerups on the location).
//
//   host CODE     host a match under the code and join it
//   join CODE     join the match hosted under the code
//   name NAME     save the player's name, as the name editor does
//   match         print what the match's pieces show
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static partial class Program
{
	static partial void MatchCommand(string verb, string argument, ref bool handled)
	{
		handled = true;
		switch (verb)
		{
		case "host":
			NetServer server = Singleton<NetServer>.Instance;
			server.Host(argument);
			RunUntil(() => server.IsRunning || server.GameCode != argument);
			Console.WriteLine(server.IsRunning ? "hosting " + argument : "could not host " + argument);
			Join(argument);
			break;
		case "join":
			Join(argument);
			break;
		case "name":
			SaveGameManager.LocalPlayerName = argument;
			Console.WriteLine("name " + SaveGameManager.LocalPlayerName);
			break;
		case "match":
			PrintMatch();
			break;
		default:
			handled = false;
			break;
		}
	}

	/// <summary>
	/// The next line of standard input. While a match is on, the frames go on in real time until
	/// it comes, as the game runs on between a player's taps: the match's clocks, syncs and rounds
	/// are the server's, in real seconds.
	/// </summary>
	static string ReadLine()
	{
		Task<string> line = Task.Run(() => Console.ReadLine());
		while (!line.Wait(TimeSpan.FromSeconds(FrameTime)))
		{
			if (Singleton<NetClient>.Instance.IsConnected)
				Engine.Frame(FrameTime);
		}
		return line.Result;
	}

	static NetClient s_reported;

	static void Join(string gameCode)
	{
		NetClient client = Singleton<NetClient>.Instance;
		if (s_reported != client)
		{
			client.Ready += () => Console.WriteLine("joined " + client.GameCode + " as player " + client.ClientBlackboard.LocalPlayerUID);
			client.Disconnected += reason => Console.WriteLine("disconnected " + reason);
			s_reported = client;
		}
		if (!client.Connect(gameCode, SaveGameManager.LocalPlayerName, SaveGameManager.LocalPlayerAvatar.name))
			Console.WriteLine("already in match " + client.GameCode);
		RunUntil(() => client.IsReadyToConnect || client.IsConnected);
	}

	/// <summary>
	/// Runs frames in real time until done, at most ten seconds.
	/// </summary>
	static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 600 && !done(); i++)
		{
			Engine.Frame(FrameTime);
			Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
		}
	}

	/// <summary>
	/// The points piece's rows, the round in the challenge-attack piece, the powerup slot and the
	/// podium's placements, as they show.
	/// </summary>
	static void PrintMatch()
	{
		GUIPiece_GameNetPoints points = GUIPiece.Get<GUIPiece_GameNetPoints>();
		if (points.IsShowing)
		{
			for (int i = 0; i < points.playerPointsList.ElementCount; i++)
			{
				GUIElement_GameNetPlayerPoints row = points.playerPointsList.GetElementAt<GUIElement_GameNetPlayerPoints>(i);
				GUISpeechBubble bubble = row.GetComponent<GUISpeechBubble>();
				Console.WriteLine("points " + row.PlayerName + (row.IsLocalPlayer ? " (you)" : string.Empty)
					+ " " + Enumerable.Range(0, row.pointList.ElementCount).Count(p => row.pointList.GetElementAt<GUIElement_CommonToggleSprite>(p).IsToggled)
					+ (bubble && bubble.transition.IsShowing ? " says " + bubble.label.text : string.Empty));
			}
		}
		GUIPiece_GameChallengeAttack attack = GUIPiece.Get<GUIPiece_GameChallengeAttack>();
		if (attack.IsShowing && attack.challengeTransition.IsShowing)
			Console.WriteLine("round " + attack.challengeElement.Challenge.name + " timer " + attack.timerSprite.fillAmount.ToString("0.00"));
		GUIPiece_GamePowerup powerup = GUIPiece.Get<GUIPiece_GamePowerup>();
		if (powerup.IsShowing)
			Console.WriteLine("powerup " + powerup.powerupIcon.spriteName);
		foreach (Powerup applied in Singleton<PowerupManager>.Instance.GetComponentsInChildren<Powerup>())
			Console.WriteLine("applied " + applied.name + " from player " + applied.OwnerPlayerUID);
		GUIScreen_GameNetPodium podium = GUIScreen.Get<GUIScreen_GameNetPodium>();
		if (podium.IsOpen)
		{
			for (int i = 0; i < podium.playerPlacementList.ElementCount; i++)
			{
				GUIElement_GameNetPodiumPlacement placement = podium.playerPlacementList.GetElementAt<GUIElement_GameNetPodiumPlacement>(i);
				Console.WriteLine("podium " + placement.Placement + " " + placement.nameLabel.text);
			}
		}
	}

	/// <summary>
	/// The match's content: the speech bubble on the points piece's rows, a challenge on the match
	/// mission with a chain of powerup pickups, and the powerups of the location.
	/// </summary>
	static partial void ConfigureMatch(GameManager manager)
	{
		GameObject row = GUIPiece.Get<GUIPiece_GameNetPoints>().playerPointsList.elementPrefab.gameObject;
		if (!row.GetComponent<GUISpeechBubble>())
		{
			row.AddComponent<GUISpeechBubble>();
			Fill(row);
		}

		GameObject challenge = Prefab(typeof(Challenge_Backflip));
		challenge.name = "flips";
		challenge.transform.SetParent(s_match.transform, false);

		GameObject pickup = Prefab(typeof(Collectable_Powerup));
		pickup.AddComponent<CircleCollider2D>().isTrigger = true;
		CollectableChain_Line chain = Prefab(typeof(CollectableChain_Line)).GetComponent<CollectableChain_Line>();
		chain.collectablePrefab = pickup.GetComponent<Collectable>();
		chain.lineCount = 1;
		chain.spawnSettings.minSeparation = chain.spawnSettings.maxSeparation = 50f;
		chain.spawnSettings.minHeightAboveGround = 1f;
		s_match.collectableChainsPowerups.Add(chain);

		// What the skier meets a pickup with, unless the run's content gives it that already.
		GameObject skier = Resources.Load<PlayerReference>("Players/skier").playerPrefab.gameObject;
		if (!skier.GetComponent<Collider2D>())
		{
			skier.AddComponent<Rigidbody2D>().isKinematic = true;
			skier.AddComponent<CircleCollider2D>().isTrigger = true;
		}

		Location location = Resources.Load<Location>("Locations/" + LocationName);
		foreach (Type type in new[] { typeof(Powerup_Flip), typeof(Powerup_ReverseControls) })
		{
			Powerup powerup = (Powerup)Prefab(type).GetComponent(type);
			powerup.iconName = powerup.name;
			powerup.target = PowerupTarget.SingleOther;
			location.spawnSettings.powerups.Add(powerup);
		}
	}
}
