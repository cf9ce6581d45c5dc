// Stand-in for the game's online service (login, config, news, players, accounts, scores and
// leaderboards, ratings, support, devices, profiles, save games). Everything it is sent is kept
// in memory and its answers come from that; tests read it and set the server side (config,
// news, closed leaderboards, other players) through the public members.
//
// Requests are JSON objects (the save game upload: raw bytes); the player's session comes in the
// "x-game-session" header. Errors answer {"error": code} with an HTTP status: not_logged_in 401,
// data_conflict 409, leaderboard_closed 403, leaderboard_not_found 404,
// game_update_required_for_scores 426, bad_request 400.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
	public class OnlineService : IStandInService
	{
		public const string SessionHeader = "x-game-session";
		public const string SaveTokenHeader = "x-game-save-token";
		/// <summary>Seconds the client may keep rank predictions and leaderboards.</summary>
		public const int CacheSeconds = 60;

		/// <summary>Entries of the global leaderboard (its top).</summary>
		public int GlobalLeaderboardSize { get; set; } = 100;

		private class Player
		{
			public string Id;
			public JObject Profile = new JObject();
			public List<Account> Accounts = new List<Account>();
			public JObject Device = new JObject();
			public byte[] SaveGame;
			public string SaveToken = string.Empty;
		}

		private class Account
		{
			public string Type;
			public string Id;
			public string Name;
		}

		private class Session
		{
			public string PlayerId;
			public string DeviceId;
		}

		private class Score
		{
			public string PlayerId;
			public int Value;
			public int Difficulty;
			public string ExtraData;
			public long Order;
		}

		private readonly object m_lock = new object();
		private readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
		private readonly Dictionary<string, string> m_devices = new Dictionary<string, string>();
		private readonly Dictionary<string, Session> m_sessions = new Dictionary<string, Session>();
		private readonly Dictionary<string, Dictionary<string, Score>> m_scores = new Dictionary<string, Dictionary<string, Score>>();
		private readonly HashSet<string> m_closedLeaderboards = new HashSet<string>();
		private readonly HashSet<string> m_deletedLeaderboards = new HashSet<string>();
		private readonly List<JObject> m_submissions = new List<JObject>();
		private readonly List<JObject> m_ratings = new List<JObject>();
		private readonly List<JObject> m_tickets = new List<JObject>();
		private readonly JObject m_flags = new JObject();
		private readonly JObject m_items = new JObject();
		private JObject m_ads;
		private readonly List<JObject> m_news = new List<JObject>();
		private string m_status = string.Empty;
		private long m_order;
		private int m_nextPlayer = 1;

		public void Register(StandInServer server)
		{
			server.Route("/players/login", Login);
			server.Route("/config", Config);
			server.Route("/news", News);
			server.Route("/serverstatus", ServerStatus);
			server.Route("/scores/submit", SubmitScore);
			server.Route("/scores/predictrank", PredictRank);
			server.Route("/scores/leaderboard", Leaderboard);
			server.Route("/players/lookupacc", LookupAccounts);
			server.Route("/players/lookupid", LookupIds);
			server.Route("/players/link", LinkAccount);
			server.Route("/ratings/submit", SubmitRating);
			server.Route("/support/submit", SubmitSupport);
			server.Route("/device/update", UpdateDevice);
			server.Route("/profile/update", UpdateProfile);
			server.Route("/savegame/store", StoreSaveGame);
			server.Route("/savegame/load", LoadSaveGame);
		}

		//--------------------------------------------------------------------------------
		// Server side, for tests
		//--------------------------------------------------------------------------------

		/// <summary>What /serverstatus answers.</summary>
		public string Status
		{
			get { lock (m_lock) return m_status; }
			set { lock (m_lock) m_status = value ?? string.Empty; }
		}

		/// <summary>When set, every score is refused with game_update_required_for_scores.</summary>
		public bool ScoresRequireUpdate { get; set; }

		public void SetConfigFlag(string flag, bool value)
		{
			lock (m_lock)
				m_flags[flag] = value;
		}

		public void SetItemConfig(string itemName, bool discounted, int discountCost)
		{
			lock (m_lock)
				m_items[itemName] = new JObject { ["discounted"] = discounted, ["discount_cost"] = discountCost };
		}

		/// <summary>The "ads" part of the config, as JSON; null removes it.</summary>
		public void SetAdsConfig(string json)
		{
			lock (m_lock)
				m_ads = json != null ? JObject.Parse(json) : null;
		}

		public void AddNewsItem(string id, string title, string body, string imageUrl, string linkUrl)
		{
			lock (m_lock)
				m_news.Add(new JObject { ["id"] = id, ["title"] = title, ["body"] = body, ["image_url"] = imageUrl, ["link_url"] = linkUrl });
		}

		public void CloseLeaderboard(string leaderboardId)
		{
			lock (m_lock)
				m_closedLeaderboards.Add(leaderboardId);
		}

		public void DeleteLeaderboard(string leaderboardId)
		{
			lock (m_lock)
			{
				m_deletedLeaderboards.Add(leaderboardId);
				m_scores.Remove(leaderboardId);
			}
		}

		/// <summary>Adds a player who plays on another device; returns the id.</summary>
		public string AddPlayer(string name)
		{
			lock (m_lock)
			{
				Player player = NewPlayer();
				player.Profile["name"] = name;
				return player.Id;
			}
		}

		/// <summary>Links a platform account to a player, as if done from that player's device.</summary>
		public void LinkAccount(string playerId, string accountType, string accountId, string accountName)
		{
			lock (m_lock)
			{
				foreach (Player player in m_players.Values)
					player.Accounts.RemoveAll(a => a.Type == accountType && a.Id == accountId);
				m_players[playerId].Accounts.Add(new Account { Type = accountType, Id = accountId, Name = accountName });
			}
		}

		/// <summary>Records a score for a player, as if submitted from that player's device.</summary>
		public void AddScore(string playerId, string leaderboardId, int score, int difficulty = 0)
		{
			lock (m_lock)
				RecordScore(playerId, leaderboardId, score, difficulty, string.Empty);
		}

		public List<string> PlayerIds
		{
			get { lock (m_lock) return m_players.Keys.ToList(); }
		}

		/// <summary>The player's record as the game gets it, or null.</summary>
		public JObject GetPlayer(string playerId)
		{
			lock (m_lock)
				return m_players.ContainsKey(playerId) ? PlayerJson(m_players[playerId]) : null;
		}

		/// <summary>The last profile and device data the player's game sent.</summary>
		public JObject GetProfile(string playerId)
		{
			lock (m_lock)
				return (JObject)m_players[playerId].Profile.DeepClone();
		}

		public JObject GetDevice(string playerId)
		{
			lock (m_lock)
				return (JObject)m_players[playerId].Device.DeepClone();
		}

		public byte[] GetSaveGame(string playerId)
		{
			lock (m_lock)
				return m_players[playerId].SaveGame;
		}

		/// <summary>Best score per player on a leaderboard, best first.</summary>
		public List<KeyValuePair<string, int>> GetScores(string leaderboardId)
		{
			lock (m_lock)
				return Ranked(leaderboardId).Select(s => new KeyValuePair<string, int>(s.PlayerId, s.Value)).ToList();
		}

		/// <summary>Every score submission as received, with "player_id".</summary>
		public List<JObject> Submissions { get { lock (m_lock) return m_submissions.Select(j => (JObject)j.DeepClone()).ToList(); } }
		public List<JObject> Ratings { get { lock (m_lock) return m_ratings.Select(j => (JObject)j.DeepClone()).ToList(); } }
		public List<JObject> Tickets { get { lock (m_lock) return m_tickets.Select(j => (JObject)j.DeepClone()).ToList(); } }

		/// <summary>
		/// A typed command of the server program (see Program): sets or shows the server side.
		/// False when the verb is not one of the service's.
		/// </summary>
		public bool Command(string verb, string argument, System.IO.TextWriter output)
		{
			string[] words = argument.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			switch (verb)
			{
			case "news":
				if (words.Length < 2) { output.WriteLine("news LINK TITLE"); return true; }
				lock (m_lock)
				{
					AddNewsItem("news" + (m_news.Count + 1), words[1], string.Empty, string.Empty, words[0]);
					output.WriteLine("news" + m_news.Count + " " + words[1] + " -> " + words[0]);
				}
				return true;
			case "top":
				int size;
				if (int.TryParse(argument, out size)) GlobalLeaderboardSize = size;
				output.WriteLine("global leaderboard top " + GlobalLeaderboardSize);
				return true;
			case "players":
				lock (m_lock)
					foreach (Player player in m_players.Values)
						output.WriteLine(player.Id + " name '" + player.Profile["name"] + "' device_player_name '" + player.Profile["device_player_name"] + "' avatar '" + player.Profile["avatar"]
							+ "' accounts [" + string.Join(" ", player.Accounts.Select(a => a.Type + ":" + a.Id + ":" + a.Name)) + "] language " + player.Device["language"]);
				return true;
			case "scores":
				lock (m_lock)
				{
					int rank = 1;
					foreach (Score score in Ranked(argument))
						output.WriteLine(rank++ + ". " + score.PlayerId + " " + EntryName(m_players[score.PlayerId].Profile) + " " + score.Value);
				}
				return true;
			case "tickets":
			case "ratings":
				foreach (JObject entry in verb == "tickets" ? Tickets : Ratings)
					output.WriteLine(entry.ToString(Formatting.None));
				return true;
			}
			return false;
		}

		//--------------------------------------------------------------------------------
		// Endpoints
		//--------------------------------------------------------------------------------

		/// <summary>Runs the handler under the lock with the session's player; without one, not_logged_in.</summary>
		private Response AsPlayer(Request request, Func<Player, Response> handler)
		{
			lock (m_lock)
			{
				Player player = GetSessionPlayer(request);
				if (player == null)
					return Error("not_logged_in", 401);
				return handler(player);
			}
		}

		/// <summary>{device_id, platform, version} → {player, session}; a new device gets a new player.</summary>
		private Response Login(Request request)
		{
			JObject body = ParseBody(request);
			string deviceId = (string)body["device_id"];
			if (string.IsNullOrEmpty(deviceId))
				return Error("bad_request", 400);

			lock (m_lock)
			{
				string playerId;
				Player player = m_devices.TryGetValue(deviceId, out playerId) ? m_players[playerId] : null;
				if (player == null)
				{
					player = NewPlayer();
					m_devices[deviceId] = player.Id;
				}
				player.Device["platform"] = body["platform"];
				player.Device["version"] = body["version"];

				string session = NewSession(player.Id, deviceId);
				return Json(new JObject { ["player"] = PlayerJson(player), ["session"] = session });
			}
		}

		private Response Config(Request request)
		{
			lock (m_lock)
			{
				JObject config = new JObject { ["flags"] = m_flags.DeepClone(), ["items"] = m_items.DeepClone() };
				if (m_ads != null)
					config["ads"] = m_ads.DeepClone();
				return Json(config);
			}
		}

		private Response News(Request request)
		{
			lock (m_lock)
				return Json(new JObject { ["items"] = new JArray(m_news.Select(n => n.DeepClone())) });
		}

		private Response ServerStatus(Request request)
		{
			lock (m_lock)
				return Json(new JObject { ["status"] = m_status });
		}

		/// <summary>{lb_id, score, difficulty, extradata} → {lb_id, score (best), rank}.</summary>
		private Response SubmitScore(Request request)
		{
			JObject body = ParseBody(request);
			return AsPlayer(request, player =>
			{
				if (ScoresRequireUpdate)
					return Error("game_update_required_for_scores", 426);

				string leaderboardId = (string)body["lb_id"] ?? string.Empty;
				if (m_deletedLeaderboards.Contains(leaderboardId))
					return Error("leaderboard_not_found", 404);
				if (m_closedLeaderboards.Contains(leaderboardId))
					return Error("leaderboard_closed", 403);

				JObject submission = (JObject)body.DeepClone();
				submission["player_id"] = player.Id;
				m_submissions.Add(submission);

				Score best = RecordScore(player.Id, leaderboardId, (int?)body["score"] ?? 0, (int?)body["difficulty"] ?? 0, (string)body["extradata"] ?? string.Empty);
				return Json(new JObject { ["lb_id"] = leaderboardId, ["score"] = best.Value, ["rank"] = Rank(leaderboardId, best.Value) });
			});
		}

		/// <summary>?lb_id=&amp;score= → {rank}: the rank the score would reach.</summary>
		private Response PredictRank(Request request)
		{
			string leaderboardId = Query(request, "lb_id");
			int score;
			int.TryParse(Query(request, "score"), out score);
			lock (m_lock)
			{
				if (m_deletedLeaderboards.Contains(leaderboardId))
					return Error("leaderboard_not_found", 404);

				Response response = Json(new JObject { ["rank"] = Rank(leaderboardId, score) });
				response.Headers["Cache-Control"] = "max-age=" + CacheSeconds;
				return response;
			}
		}

		/// <summary>
		/// ?lb_id=&amp;scope=global|friends, friends with {player_ids} → {lb_id, scope, entries}: the
		/// global top or the friends' and the player's own best scores, best first, with EntryName.
		/// </summary>
		private Response Leaderboard(Request request)
		{
			string leaderboardId = Query(request, "lb_id");
			string scope = Query(request, "scope");
			JObject body = ParseBody(request);
			lock (m_lock)
			{
				if (m_deletedLeaderboards.Contains(leaderboardId))
					return Error("leaderboard_not_found", 404);

				IEnumerable<Score> scores = Ranked(leaderboardId);
				if (scope == "friends")
				{
					Player player = GetSessionPlayer(request);
					if (player == null)
						return Error("not_logged_in", 401);

					HashSet<string> playerIds = new HashSet<string>(((JArray)body["player_ids"] ?? new JArray()).Select(t => (string)t));
					playerIds.Add(player.Id);
					scores = scores.Where(s => playerIds.Contains(s.PlayerId));
				}
				else
				{
					scores = scores.Take(GlobalLeaderboardSize);
				}

				JArray entries = new JArray();
				foreach (Score score in scores)
				{
					JObject profile = m_players[score.PlayerId].Profile;
					entries.Add(new JObject
					{
						["player_id"] = score.PlayerId,
						["name"] = EntryName(profile),
						["avatar"] = profile["avatar"] ?? string.Empty,
						["score"] = score.Value,
						["difficulty"] = score.Difficulty,
						["extradata"] = score.ExtraData,
					});
				}

				Response response = Json(new JObject { ["lb_id"] = leaderboardId, ["scope"] = scope, ["entries"] = entries });
				response.Headers["Cache-Control"] = "max-age=" + CacheSeconds;
				return response;
			}
		}

		/// <summary>{players: [{acc_type, acc_id}]} → [{acc_type, acc_id, player} or {acc_type, acc_id, error}].</summary>
		private Response LookupAccounts(Request request)
		{
			JObject body = ParseBody(request);
			lock (m_lock)
			{
				JArray result = new JArray();
				foreach (JObject lookup in ((JArray)body["players"] ?? new JArray()).OfType<JObject>())
				{
					string type = (string)lookup["acc_type"];
					string id = (string)lookup["acc_id"];
					JObject entry = new JObject { ["acc_type"] = type, ["acc_id"] = id };
					Player owner = FindAccountOwner(type, id);
					if (owner != null)
						entry["player"] = PlayerJson(owner);
					else
						entry["error"] = "not_found";
					result.Add(entry);
				}
				return Json(result);
			}
		}

		/// <summary>{player_ids} → [{player} or {error}], one per id.</summary>
		private Response LookupIds(Request request)
		{
			JObject body = ParseBody(request);
			lock (m_lock)
			{
				JArray result = new JArray();
				foreach (JToken id in (JArray)body["player_ids"] ?? new JArray())
				{
					Player player;
					if (m_players.TryGetValue((string)id ?? string.Empty, out player))
						result.Add(new JObject { ["player"] = PlayerJson(player) });
					else
						result.Add(new JObject { ["error"] = "not_found" });
				}
				return Json(result);
			}
		}

		/// <summary>
		/// {acc_type, acc_id, acc_name[, resolution]} → {player}. An account of another player is a
		/// conflict (409 with "player" and "other_player") unless resolution says "current" (the
		/// account moves to this player) or "other" (this device becomes the account's player:
		/// answer {player, session}).
		/// </summary>
		private Response LinkAccount(Request request)
		{
			JObject body = ParseBody(request);
			lock (m_lock)
			{
				Session session = GetSession(request);
				if (session == null)
					return Error("not_logged_in", 401);

				Player player = m_players[session.PlayerId];
				string type = (string)body["acc_type"];
				string id = (string)body["acc_id"];
				string name = (string)body["acc_name"] ?? string.Empty;
				if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(id))
					return Error("bad_request", 400);

				Player owner = FindAccountOwner(type, id);
				string resolution = (string)body["resolution"];

				if (owner != null && owner != player)
				{
					if (resolution == "other")
					{
						m_devices[session.DeviceId] = owner.Id;
						owner.Accounts.First(a => a.Type == type && a.Id == id).Name = name;
						string newSession = NewSession(owner.Id, session.DeviceId);
						return Json(new JObject { ["player"] = PlayerJson(owner), ["session"] = newSession });
					}
					if (resolution != "current")
					{
						JObject conflict = new JObject { ["error"] = "data_conflict", ["player"] = PlayerJson(player), ["other_player"] = PlayerJson(owner) };
						return Json(conflict, 409);
					}
					owner.Accounts.RemoveAll(a => a.Type == type && a.Id == id);
				}

				Account account = player.Accounts.FirstOrDefault(a => a.Type == type && a.Id == id);
				if (account == null)
				{
					// One account of each type per player.
					player.Accounts.RemoveAll(a => a.Type == type);
					player.Accounts.Add(new Account { Type = type, Id = id, Name = name });
				}
				else
				{
					account.Name = name;
				}
				return Json(new JObject { ["player"] = PlayerJson(player) });
			}
		}

		/// <summary>{category, rating}; a player's later rating of a category replaces the earlier one.</summary>
		private Response SubmitRating(Request request)
		{
			JObject body = ParseBody(request);
			return AsPlayer(request, player =>
			{
				string category = (string)body["category"];
				m_ratings.RemoveAll(r => (string)r["player_id"] == player.Id && (string)r["category"] == category);
				m_ratings.Add(new JObject { ["player_id"] = player.Id, ["category"] = category, ["rating"] = body["rating"] });
				return Json(new JObject());
			});
		}

		/// <summary>{ticket_id, category, body}; taken without a session too (player_id null then).</summary>
		private Response SubmitSupport(Request request)
		{
			JObject body = ParseBody(request);
			lock (m_lock)
			{
				Player player = GetSessionPlayer(request);
				JObject ticket = (JObject)body.DeepClone();
				ticket["player_id"] = player != null ? player.Id : null;
				m_tickets.Add(ticket);
				return Json(new JObject { ["ticket_id"] = body["ticket_id"] });
			}
		}

		/// <summary>Device data (language, notification ids): merged into the player's device record.</summary>
		private Response UpdateDevice(Request request)
		{
			JObject body = ParseBody(request);
			return AsPlayer(request, player =>
			{
				foreach (JProperty property in body.Properties())
					player.Device[property.Name] = property.Value.DeepClone();
				return Json(new JObject());
			});
		}

		/// <summary>The player hashtable (+ device_player_name) → the stored player.</summary>
		private Response UpdateProfile(Request request)
		{
			JObject body = ParseBody(request);
			return AsPlayer(request, player =>
			{
				foreach (string key in new[] { "name", "avatar", "rank", "stars", "coins", "gold_medals", "silver_medals", "bronze_medals", "device_player_name" })
				{
					if (body[key] != null)
						player.Profile[key] = body[key].DeepClone();
				}
				return Json(PlayerJson(player));
			});
		}

		/// <summary>
		/// ?token= with the save game bytes. The token must be the one of the stored save game
		/// (empty for none), else data_conflict; the answer's x-game-save-token is the new one.
		/// </summary>
		private Response StoreSaveGame(Request request)
		{
			string token = Query(request, "token");
			return AsPlayer(request, player =>
			{
				if (token != player.SaveToken)
					return Error("data_conflict", 409);

				player.SaveGame = request.Body;
				player.SaveToken = Guid.NewGuid().ToString("N");

				Response response = Json(new JObject());
				response.Headers[SaveTokenHeader] = player.SaveToken;
				return response;
			});
		}

		/// <summary>The stored save game bytes (none: empty) with their x-game-save-token.</summary>
		private Response LoadSaveGame(Request request)
		{
			return AsPlayer(request, player =>
			{
				Response response = new Response { ContentType = "application/octet-stream", Body = player.SaveGame ?? new byte[0] };
				response.Headers[SaveTokenHeader] = player.SaveToken;
				return response;
			});
		}

		//--------------------------------------------------------------------------------
		// Helpers (called under m_lock)
		//--------------------------------------------------------------------------------

		private Player NewPlayer()
		{
			Player player = new Player { Id = "p" + (m_nextPlayer++).ToString("D6") };
			m_players[player.Id] = player;
			return player;
		}

		private string NewSession(string playerId, string deviceId)
		{
			string session = Guid.NewGuid().ToString("N");
			m_sessions[session] = new Session { PlayerId = playerId, DeviceId = deviceId };
			return session;
		}

		private Session GetSession(Request request)
		{
			string token = Header(request, SessionHeader);
			Session session;
			return token != null && m_sessions.TryGetValue(token, out session) ? session : null;
		}

		private Player GetSessionPlayer(Request request)
		{
			Session session = GetSession(request);
			return session != null ? m_players[session.PlayerId] : null;
		}

		private Player FindAccountOwner(string type, string id)
		{
			return m_players.Values.FirstOrDefault(p => p.Accounts.Any(a => a.Type == type && a.Id == id));
		}

		private JObject PlayerJson(Player player)
		{
			JObject json = new JObject { ["id"] = player.Id };
			foreach (string key in new[] { "name", "avatar" })
				json[key] = player.Profile[key] ?? string.Empty;
			foreach (string key in new[] { "rank", "stars", "coins", "gold_medals", "silver_medals", "bronze_medals" })
				json[key] = player.Profile[key] ?? 0;
			json["accounts"] = new JArray(player.Accounts.Select(a => new JObject { ["acc_type"] = a.Type, ["acc_id"] = a.Id, ["acc_name"] = a.Name }));
			return json;
		}

		/// <summary>The player's online name, else the name the player's device last sent.</summary>
		private static string EntryName(JObject profile)
		{
			string name = (string)profile["name"];
			return string.IsNullOrEmpty(name) ? (string)profile["device_player_name"] ?? string.Empty : name;
		}

		/// <summary>Keeps the player's best (highest) score.</summary>
		private Score RecordScore(string playerId, string leaderboardId, int value, int difficulty, string extraData)
		{
			Dictionary<string, Score> scores;
			if (!m_scores.TryGetValue(leaderboardId, out scores))
				m_scores[leaderboardId] = scores = new Dictionary<string, Score>();

			Score score;
			if (!scores.TryGetValue(playerId, out score) || value > score.Value)
				scores[playerId] = score = new Score { PlayerId = playerId, Value = value, Difficulty = difficulty, ExtraData = extraData, Order = m_order++ };
			return score;
		}

		/// <summary>Best first; equal scores in the order they were reached.</summary>
		private IEnumerable<Score> Ranked(string leaderboardId)
		{
			Dictionary<string, Score> scores;
			if (!m_scores.TryGetValue(leaderboardId, out scores))
				return new Score[0];
			return scores.Values.OrderByDescending(s => s.Value).ThenBy(s => s.Order).ToList();
		}

		/// <summary>1 + the number of players with a better score.</summary>
		private int Rank(string leaderboardId, int score)
		{
			return 1 + Ranked(leaderboardId).Count(s => s.Value > score);
		}

		private static JObject ParseBody(Request request)
		{
			string text = request.BodyText;
			if (string.IsNullOrWhiteSpace(text))
				return new JObject();
			try
			{
				return JToken.Parse(text) as JObject ?? new JObject();
			}
			catch (JsonException)
			{
				return new JObject();
			}
		}

		private static string Query(Request request, string key)
		{
			string value;
			return request.Query.TryGetValue(key, out value) ? value : string.Empty;
		}

		private static string Header(Request request, string name)
		{
			foreach (KeyValuePair<string, string> header in request.Headers)
			{
				if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
					return header.Value;
			}
			return null;
		}

		private static Response Json(JToken json, int status = 200)
		{
			return Response.Text(json.ToString(Formatting.None), status);
		}

		private static Response Error(string code, int status)
		{
			return Json(new JObject { ["error"] = code }, status);
		}
	}
}
