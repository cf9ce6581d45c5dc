// Stand-in server's start: `dotnet run --project stubs/Server [-- --port N]`; prints its address,
// then takes typed commands on standard input that set or show the server side:
//   news LINK TITLE | top N | players | scores LEADERBOARD | tickets | ratings
using System;
using System.Threading;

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
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length > 0 && !server.Service<OnlineService>().Command(words[0], words.Length > 1 ? words[1] : string.Empty, Console.Out))
						Console.WriteLine("commands: news LINK TITLE | top N | players | scores LEADERBOARD | tickets | ratings");
				}
				// Without input it goes on serving.
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
