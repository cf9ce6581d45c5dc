// Stand-in server's start: `dotnet run --project stubs/Server [-- --port N]`; prints its address.
// It then reads commands from standard input that set what the game's server decides in a match
// (the stand-in runs no match logic of its own), so a match can be played by hand:
//   board CODE KEY VALUE        a board value, e.g. screenState 1 (0 Lobby, 1 Loading, 2 Game,
//                               3 Pause, 4 Points, 5 Challenge), challengeName NAME,
//                               challengeEndTime now+30, enablePowerups true
//   player CODE UID KEY VALUE   a player's value, e.g. gamePoints 3, gamePlacement 1, isWinner true
//   say CODE UID TEXT           a speech message of player UID, sent by the server to every player
//   show CODE                   the match's board and players
// A VALUE is JSON (3, true, "text") or else text; now+N is the match's time N seconds from now.
// And for the online service's server side (OnlineService.Command):
//   news LINK TITLE | top N | players | scores LEADERBOARD | tickets | ratings
using System;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 0;
			for (int i = 0; i < args.Length - 1; i++)
				if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
			using (StandInServer server = new StandInServer(port))
			{
				Console.WriteLine(server.BaseUrl);
				MatchService match = server.Service<MatchService>();
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					try
					{
						string argument = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
						if (words.Length == 0 || !server.Service<OnlineService>().Command(words[0], argument, Console.Out))
							Console.WriteLine(Command(match, words));
					}
					catch (Exception e)
					{
						Console.WriteLine("error: " + e.Message);
					}
				}
				Thread.Sleep(Timeout.Infinite);
			}
		}

		static string Command(MatchService match, string[] words)
		{
			string verb = words.Length > 0 ? words[0] : string.Empty;
			if (verb == "board" && words.Length == 4)
			{
				match.SetBoardValue(words[1], words[2], Value(match, words[1], words[3]));
				return "board " + match.GetBoard(words[1])[words[2]].ToString(Newtonsoft.Json.Formatting.None);
			}
			if (verb == "player" && words.Length == 5)
			{
				match.SetPlayerValue(words[1], int.Parse(words[2]), words[3], Value(match, words[1], words[4]));
				return "player " + words[2] + " " + words[3] + " " + words[4];
			}
			if (verb == "say" && words.Length >= 4)
			{
				// BlackboardMessageType.Speech: dataInt is the speaking player's UID.
				match.SendMessage(words[1], 1, string.Join(" ", words, 3, words.Length - 3), string.Empty, int.Parse(words[2]));
				return "said";
			}
			if (verb == "show" && words.Length == 2)
			{
				return "board " + match.GetBoard(words[1]).ToString(Newtonsoft.Json.Formatting.None) + "\nplayers " + match.GetPlayers(words[1]).ToString(Newtonsoft.Json.Formatting.None);
			}
			return "commands: board CODE KEY VALUE | player CODE UID KEY VALUE | say CODE UID TEXT | show CODE | news LINK TITLE | top N | players | scores LEADERBOARD | tickets | ratings";
		}

		static JToken Value(MatchService match, string gameCode, string text)
		{
			if (text.StartsWith("now"))
				return match.GetTime(gameCode) + (text.Length > 3 ? double.Parse(text.Substring(3)) : 0.0);
			try
			{
				return JToken.Parse(text);
			}
			catch (Newtonsoft.Json.JsonException)
			{
				return text;
			}
		}
	}
}
