// Stand-in for the game's multiplayer match host: matches on 127.0.0.1, each under a game code.
// It keeps what the clients report (each player's record, the match's screen state) and relays
// BlackboardMessages to their addressees in their own serialised form (base64 of the bytes the
// game's BlackboardMessage.Serialise writes, with the sender's message id beside them). It runs
// no match logic of its own: what the game's server decides (the board, points, placements, a
// message from the server) is set from outside, by a test or by the program's typed commands.
//
//   POST /match/host     {gameCode}                                   -> {gameCode}
//   POST /match/join     {gameCode, uid (0: new), player {...}}        -> {uid, time}
//   POST /match/sync     {gameCode, uid, player {...}, board {...}|null, send [{target, id, data}]}
//                        -> {time, board {...}, players [...], messages [{from, id, data}]}
//   POST /match/leave    {gameCode, uid}
//   POST /match/shutdown {gameCode}
//
// A message sent to target 0 goes to every player, the sender included. "time" is seconds since
// the match was hosted. A player who has not synced for DropSeconds is marked disconnected.
// Errors answer {"error": code}: match_not_found 404, match_full 403, match_closed 410,
// player_not_found 404, bad_request 400.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIn
{
	public class MatchService : IStandInService
	{
		/// <summary>Blackboard.MAX_PLAYERS of the game.</summary>
		public const int MaxPlayers = 4;
		public const double DropSeconds = 10.0;

		private class Player
		{
			public int Uid;
			public JObject Record = new JObject();
			public bool Connected = true;
			public double LastSeen;
			public List<JObject> Inbox = new List<JObject>();
		}

		private class Match
		{
			public string GameCode;
			public Stopwatch Clock = Stopwatch.StartNew();
			public JObject Board = new JObject();
			public List<Player> Players = new List<Player>();
			public bool Closed;
			public int NextUid = 1;

			public double Time { get { return Clock.Elapsed.TotalSeconds; } }
		}

		private readonly object m_lock = new object();
		private readonly Dictionary<string, Match> m_matches = new Dictionary<string, Match>();
		private int m_nextMessageId = 1;

		public void Register(StandInServer server)
		{
			server.Route("/match/host", Host);
			server.Route("/match/join", Join);
			server.Route("/match/sync", Sync);
			server.Route("/match/leave", Leave);
			server.Route("/match/shutdown", Shutdown);
		}

		/// <summary>The reported screen state of a match (its "board" record), or null.</summary>
		public JObject GetBoard(string gameCode)
		{
			lock (m_lock)
			{
				Match match;
				return m_matches.TryGetValue(gameCode, out match) ? (JObject)match.Board.DeepClone() : null;
			}
		}

		/// <summary>
		/// Sets a value of a match's board, as the game's server does when it runs the match (its
		/// challenges, for one); the stand-in runs no match logic itself. Returns the match's time.
		/// </summary>
		public double SetBoardValue(string gameCode, string key, JToken value)
		{
			lock (m_lock)
			{
				Match match = m_matches[gameCode];
				match.Board[key] = value;
				return match.Time;
			}
		}

		/// <summary>
		/// Sets a value of a player's record (points, placements, winner), as the game's server
		/// does when it counts a match. Returns the match's time.
		/// </summary>
		public double SetPlayerValue(string gameCode, int uid, string key, JToken value)
		{
			lock (m_lock)
			{
				Match match = m_matches[gameCode];
				match.Players.Single(p => p.Uid == uid).Record[key] = value;
				return match.Time;
			}
		}

		/// <summary>
		/// Sends a BlackboardMessage from the server (sender 0) to every connected player, written
		/// as the game's BlackboardMessage.Serialise writes it: type byte, two strings, an int.
		/// </summary>
		public void SendMessage(string gameCode, byte type, string dataString, string extraDataString, int dataInt)
		{
			MemoryStream stream = new MemoryStream();
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				writer.Write(type);
				writer.Write(dataString);
				writer.Write(extraDataString);
				writer.Write(dataInt);
			}
			lock (m_lock)
			{
				JObject message = new JObject { ["from"] = 0, ["id"] = m_nextMessageId++, ["data"] = Convert.ToBase64String(stream.ToArray()) };
				foreach (Player player in m_matches[gameCode].Players.Where(p => p.Connected))
				{
					player.Inbox.Add(message);
				}
			}
		}

		/// <summary>The match's time: seconds since it was hosted.</summary>
		public double GetTime(string gameCode)
		{
			lock (m_lock)
			{
				return m_matches[gameCode].Time;
			}
		}

		/// <summary>The players of a match as the clients see them.</summary>
		public JArray GetPlayers(string gameCode)
		{
			lock (m_lock)
			{
				Match match;
				return m_matches.TryGetValue(gameCode, out match) ? PlayersOf(match) : null;
			}
		}

		private static Response Error(string code, int status)
		{
			return Response.Text(new JObject { ["error"] = code }.ToString(), status);
		}

		private static JObject Body(Request request)
		{
			try
			{
				return JObject.Parse(request.BodyText);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private Response Host(Request request)
		{
			JObject body = Body(request);
			string gameCode = body != null ? (string)body["gameCode"] : null;
			if (string.IsNullOrEmpty(gameCode))
			{
				return Error("bad_request", 400);
			}
			lock (m_lock)
			{
				m_matches[gameCode] = new Match { GameCode = gameCode };
			}
			return Response.Text(new JObject { ["gameCode"] = gameCode }.ToString());
		}

		private Response Join(Request request)
		{
			return InMatch(request, (body, match, uid) =>
			{
				Player player = match.Players.Find(p => p.Uid == uid);
				if (player == null)
				{
					if (match.Players.Count(p => p.Connected) >= MaxPlayers)
					{
						return Error("match_full", 403);
					}
					player = new Player { Uid = match.NextUid++ };
					match.Players.Add(player);
				}
				player.Connected = true;
				player.LastSeen = match.Time;
				Merge(player.Record, body["player"] as JObject);
				return Response.Text(new JObject { ["uid"] = player.Uid, ["time"] = match.Time }.ToString());
			});
		}

		private Response Sync(Request request)
		{
			return InMatch(request, (body, match, uid) =>
			{
				Player player = match.Players.Find(p => p.Uid == uid && p.Connected);
				if (player == null)
				{
					return Error("player_not_found", 404);
				}
				player.LastSeen = match.Time;
				Merge(player.Record, body["player"] as JObject);
				Merge(match.Board, body["board"] as JObject);

				JArray send = body["send"] as JArray;
				if (send != null)
				{
					foreach (JObject message in send.OfType<JObject>())
					{
						int target = (int?)message["target"] ?? 0;
						JObject relayed = new JObject { ["from"] = uid, ["id"] = message["id"], ["data"] = message["data"] };
						foreach (Player addressee in match.Players.Where(p => p.Connected && (target == 0 || p.Uid == target)))
						{
							addressee.Inbox.Add(relayed);
						}
					}
				}

				foreach (Player other in match.Players.Where(p => p.Connected && match.Time - p.LastSeen > DropSeconds))
				{
					other.Connected = false;
					other.Inbox.Clear();
				}

				JObject answer = new JObject
				{
					["time"] = match.Time,
					["board"] = match.Board.DeepClone(),
					["players"] = PlayersOf(match),
					["messages"] = new JArray(player.Inbox),
				};
				player.Inbox.Clear();
				return Response.Text(answer.ToString());
			});
		}

		private Response Leave(Request request)
		{
			return InMatch(request, (body, match, uid) =>
			{
				Player player = match.Players.Find(p => p.Uid == uid);
				if (player != null)
				{
					player.Connected = false;
					player.Inbox.Clear();
				}
				return Response.Text("{}");
			});
		}

		private Response Shutdown(Request request)
		{
			JObject body = Body(request);
			if (body == null)
			{
				return Error("bad_request", 400);
			}
			lock (m_lock)
			{
				Match match;
				if (m_matches.TryGetValue((string)body["gameCode"] ?? string.Empty, out match))
				{
					match.Closed = true;
				}
				return Response.Text("{}");
			}
		}

		/// <summary>
		/// Runs the handler under the lock with the request's body, the open match it names and the
		/// uid it gives (0 for none).
		/// </summary>
		private Response InMatch(Request request, Func<JObject, Match, int, Response> handler)
		{
			JObject body = Body(request);
			if (body == null)
			{
				return Error("bad_request", 400);
			}
			lock (m_lock)
			{
				Match match;
				Response error = FindMatch(body, out match);
				if (error != null)
				{
					return error;
				}
				return handler(body, match, (int?)body["uid"] ?? 0);
			}
		}

		private Response FindMatch(JObject body, out Match match)
		{
			if (!m_matches.TryGetValue((string)body["gameCode"] ?? string.Empty, out match))
			{
				return Error("match_not_found", 404);
			}
			return match.Closed ? Error("match_closed", 410) : null;
		}

		/// <summary>Each player's record with its uid and connection state (0 connected, 1 not).</summary>
		private static JArray PlayersOf(Match match)
		{
			JArray players = new JArray();
			foreach (Player player in match.Players)
			{
				JObject record = (JObject)player.Record.DeepClone();
				record["uid"] = player.Uid;
				record["connectionState"] = player.Connected ? 0 : 1;
				players.Add(record);
			}
			return players;
		}

		private static void Merge(JObject into, JObject from)
		{
			if (from == null)
			{
				return;
			}
			foreach (JProperty property in from.Properties())
			{
				into[property.Name] = property.Value.DeepClone();
			}
		}
	}
}
