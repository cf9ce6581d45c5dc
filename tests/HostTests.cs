using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start: the host's first scene reaches the title screens with the managers in place.</summary>
public class HostTests
{
	[Fact]
	public void StartReachesTheTitleScreensAndAnswersPresses()
	{
		using (StandIn.StandInServer server = new StandIn.StandInServer())
		{
			StringWriter log = new StringWriter();
			NewProcess.Reset();
			Program.Start(Path.Combine(Path.GetTempPath(), "host-test-" + System.Guid.NewGuid()), server.BaseUrl, log);

			Assert.True(NewProcess.RunUntil(() => log.ToString().Contains("open GUIScreen_Tutorials")));
			Assert.Contains("open GUIScreen_Launcher", log.ToString());
			Assert.Contains("open GUIScreen_TitleLoad", log.ToString());
			Assert.False(GameManager.Instance.Initialising);
			Assert.True(OnlineManager.Instance.IsLoggedIn);
			Assert.True(ItemManager.Instance.IsLoaded);
			Assert.NotNull(Mission.Instance);
			Assert.NotNull(Location.Instance);
			Assert.True(GUIScreen.Get<GUIScreen_Tutorials>().IsOpen);

			// The intro asks for equipment, costume and difficulty; then the first run starts.
			UICamera.Press(GameObject.Find("skisButton"));
			Engine.RunFrames(60, 1f / 60f);
			UICamera.Press(GameObject.Find("maleButton"));
			Engine.RunFrames(60, 1f / 60f);
			UICamera.Press(GameObject.Find("easyButton"));
			Engine.RunFrames(300, 1f / 60f);
			Assert.Equal("costume_male", ItemManager.Instance.GetItemSet("costume").EquippedItem.name);
			Assert.False(GUIScreen.Get<GUIScreen_Tutorials>().IsOpen);
			Engine.Reset();
		}
	}
}
