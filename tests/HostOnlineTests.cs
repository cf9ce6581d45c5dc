using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The start's online jobs against the stand-in server: accounts, friends, scores and leaderboards.</summary>
public class HostOnlineTests
{
	[Fact]
	public void SignedInAccountLinksFindsItsFriendsAndOnAFreshDeviceTakesItsPlayer()
	{
		using (StandInServer server = new StandInServer())
		{
			OnlineService online = server.Service<OnlineService>();
			string friend = online.AddPlayer("Bob");
			online.LinkAccount(friend, "google_play", "g2", "Bob");
			try
			{
				Program.DeviceAccount = "google_play:g1:Ann:g2";
				NewProcess.StartGame(server, TextWriter.Null);
				OnlineAccount account = OnlineAccount.Instances.Find(a => a.accountType == "google_play");
				Assert.True(account.IsLinked);
				string ann = OnlineManager.Instance.Player.id;
				Assert.Equal("g1", (string)online.GetPlayer(ann)["accounts"][0]["acc_id"]);
				Assert.Contains(OnlineManager.Instance.FriendPlayers, f => f.id == friend);

				NewProcess.StartGame(server, TextWriter.Null);
				Assert.Equal(ann, OnlineManager.Instance.Player.id);
			}
			finally
			{
				Program.DeviceAccount = null;
			}
		}
	}
}
