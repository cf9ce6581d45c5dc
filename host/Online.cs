// The start's online part: the sign-in accounts of the Android platform's prefab, the device's
// signed-in account (--account TYPE:ID:NAME[:FRIEND_ID,...], handed to the sign-in stand-in), the
// name fields wired to their input as their prefab does, and the localisation the scene holds (a
// language source with two languages and LocManager's fonts); it prints the language taken.
//
// Typed command it adds:  leaderboard (the rows of the leaderboard on screen)
using System.Linq;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// The account the device is signed in with, as --account gives it; null: none.
	/// </summary>
	public static string DeviceAccount;

	static partial void Option(string name, string value)
	{
		if (name == "--account") DeviceAccount = value;
	}

	/// <summary>
	/// leaderboard: prints the rows of the leaderboard on screen, best first, and the player's own
	/// row below them when it shows (the rank predicted for the player's best).
	/// </summary>
	static partial void OnlineCommand(string verb, string argument, ref bool handled)
	{
		if (verb != "leaderboard")
			return;
		handled = true;
		GUILeaderboard leaderboard = UnityEngine.Object.FindObjectsOfType<GUILeaderboard>().FirstOrDefault(l => l.gameObject.activeInHierarchy);
		if (!leaderboard)
		{
			System.Console.WriteLine("no leaderboard");
			return;
		}
		System.Console.WriteLine(leaderboard.LeaderboardScope + (leaderboard.noFriendsObject.activeSelf ? " (no friends)" : leaderboard.errorObject.activeSelf ? " " + leaderboard.errorLabel.text : ""));
		for (int i = 0; i < leaderboard.entryList.ElementCount; i++)
		{
			GUIElement_CommonLeaderboardEntry entry = leaderboard.entryList.GetElementAt<GUIElement_CommonLeaderboardEntry>(i);
			System.Console.WriteLine(entry.rankLabel.text + " " + entry.playerNameLabel.text + " " + entry.scoreLabel.text);
		}
		if (leaderboard.myScoreRoot.activeSelf)
			System.Console.WriteLine("you: " + leaderboard.myRankLabel.text + " " + leaderboard.myNameLabel.text + " " + leaderboard.myScoreLabel.text);
	}

	static partial void ConfigureOnline(GameManager manager)
	{
		SignInService.Reset();
		if (DeviceAccount != null)
			SignInService.UseDeviceAccount(DeviceAccount);

		// The platform's accounts: Google Play Games with its own pages, Facebook with its web page.
		GameObject platform = manager.platformManagerPrefab.gameObject;
		OnlineAccount play = Child(platform, "OnlineAccount_GooglePlay").AddComponent<OnlineAccount>();
		play.accountType = "google_play";
		play.iconName = "gui_icon_google_play";
		play.hasAccountHome = play.hasAchievements = play.hasLeaderboards = play.hasQuests = true;
		OnlineAccount facebook = Child(platform, "OnlineAccount_Facebook").AddComponent<OnlineAccount>();
		facebook.accountType = "facebook";
		facebook.iconName = "gui_icon_facebook";
		facebook.webPageUrl = "http://www.facebook.com/examplegamepage";

		// Two languages, each drawn with a font of its own.
		GameObject loc = ManagerPrefab<LocManager>(manager).gameObject;
		I2.Loc.LanguageSource source = loc.AddComponent<I2.Loc.LanguageSource>();
		source.mLanguages.Add(new I2.Loc.LanguageData { Name = "English", Code = "en" });
		source.mLanguages.Add(new I2.Loc.LanguageData { Name = "French", Code = "fr" });
		loc.GetComponent<LocManager>().fontMap = source.mLanguages.Select(language =>
		{
			UIFont font = Child(loc, "font_" + language.Code).AddComponent<UIFont>();
			return new LocManager.LanguageFontData
			{
				languageName = language.Name,
				fontOverrides = new LocManager.FontSet { title = font, header = font, general = font, button = font, name = font, numbers = font },
			};
		}).ToArray();

		// The name fields as their prefab wires them: typing marks the name changed, Return submits it.
		foreach (GUIPlayerName playerName in UnityEngine.Object.FindObjectOfType<GUIScreenManager>().GetComponentsInChildren<GUIPlayerName>(true))
		{
			playerName.nameInput.gameObject.AddComponent<GUINameInputValidator>();
			EventDelegate.Add(playerName.nameInput.onChange, playerName.OnNameInputModified);
			EventDelegate.Add(playerName.nameInput.onSubmit, playerName.OnNameInputSubmitted);
		}

		// Once the scene has started, the start tells the language taken and its font.
		GUIScreen titleLoad = GUIScreen.Get<GUIScreen_TitleLoad>();
		System.Action<GUIScreen> tell = null;
		tell = screen =>
		{
			titleLoad.Opening -= tell;
			UIFont font = LocManager.Instance.fontReferences.general.replacement;
			System.Console.WriteLine("language " + I2.Loc.LocalizationManager.CurrentLanguage + ", font " + (font ? font.name : "default"));
		};
		titleLoad.Opening += tell;
	}
}
