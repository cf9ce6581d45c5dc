using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What a new start of the game begins with, for tests that share one process: a reset engine and
/// the game's static state as a new process has it.
/// </summary>
static class NewProcess
{
	const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;

	public static void Reset()
	{
		Engine.Reset();
		typeof(SaveGameManager).GetField("s_saveGameToken", Statics).SetValue(null, null);
		typeof(SaveGameManager).GetField("s_requireUploadSaveGame", Statics).SetValue(null, false);
		typeof(OnlineManager).GetField("s_isGameUpdateRequiredForScores", Statics).SetValue(null, false);
		OnlineAccount.Instances.Clear();
		// Static events (the game's and the stand-ins') and registries of live objects start empty, so a handler of a previous
		// start's destroyed objects is never called.
		foreach (Type type in typeof(GameManager).Assembly.GetTypes().Concat(typeof(Engine).Assembly.GetTypes()))
		{
			if (type.ContainsGenericParameters)
				continue;
			foreach (FieldInfo field in type.GetFields(Statics | BindingFlags.Public))
			{
				Type fieldType = field.FieldType;
				if (typeof(Delegate).IsAssignableFrom(fieldType) && !field.IsInitOnly)
					field.SetValue(null, null);
				else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>) && typeof(UnityEngine.Object).IsAssignableFrom(fieldType.GetGenericArguments()[0]))
					((System.Collections.IList)field.GetValue(null))?.Clear();
			}
		}
	}

	/// <summary>
	/// The start as the host does it, on a new data folder, run until the intro waits for the player.
	/// </summary>
	public static void StartGame(StandIn.StandInServer server, System.IO.TextWriter log)
	{
		Reset();
		Program.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid()), server.BaseUrl, log);
		Xunit.Assert.True(RunUntil(() => GUIScreen.Get<GUIScreen_Tutorials>().IsOpen && !GUIScreenManager.IsBlocked));
	}

	/// <summary>
	/// The game quit, then started again as the host does on the same data folder.
	/// </summary>
	public static void StartAgain(StandIn.StandInServer server)
	{
		string data = Engine.DataPath;
		Engine.Quit();
		Reset();
		Program.Start(data, server.BaseUrl, System.IO.TextWriter.Null);
	}

	/// <summary>
	/// Runs frames until done, at most the given count; false if it never was.
	/// </summary>
	public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
			Engine.Frame(1f / 60f);
		return done();
	}

	/// <summary>
	/// The intro's pages and choices as a new player answers them, each press followed by the
	/// frames given; the last one starts the first run.
	/// </summary>
	public static void PlayIntro(int framesAfterEachPress)
	{
		foreach (string name in new[] { "nextButton", "continueButton", "maleButton", "skisButton", "easyButton" })
		{
			UICamera.Press(GameObject.Find(name));
			Engine.RunFrames(framesAfterEachPress, 1f / 60f);
		}
	}

	/// <summary>
	/// Escape pressed in a run, until the pause screen is open and still.
	/// </summary>
	public static void Pause()
	{
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame(1f / 60f);
		Engine.ReleaseKey(KeyCode.Escape);
		Xunit.Assert.True(RunUntil(() => GUIScreen.Get<GUIScreen_GamePause>().IsOpen && !GUIScreenManager.IsBlocked));
	}
}
