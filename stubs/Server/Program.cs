// Stand-in server's start: `dotnet run --project stubs/Server [-- --port N]`; prints its address.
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
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
