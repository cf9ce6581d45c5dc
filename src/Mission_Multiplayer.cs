using UnityEngine;
using System.Collections;

/// <summary>
/// A networked run. The shared blackboard drives it: the player respawns after each death,
/// challenge rounds bring up their intro and result screens, and the game ends on the podium
/// once the blackboard leaves the game. Points are counted on the blackboard.
/// </summary>
public class Mission_Multiplayer : Mission
{
	/// <summary>
	/// The points that win the game.
	/// </summary>
	[Header("Multiplayer")]
	public int maxPoints = 5;

	private BlackboardScreenState m_screenState;

	public override bool IsMultiplayer { get { return true; } }
	public override bool EnablePowerups { get { return Singleton<NetClient>.Instance.ClientBlackboard.EnablePowerups; } }
	public override bool ShowDistanceSigns { get { return false; } }
	public override bool ShowBestDistanceSign { get { return false; } }
	public override bool HasLeaderboard { get { return false; } }
	public override bool AllowRestart { get { return false; } }
	public override bool AllowPhotos { get { return false; } }

	/// <summary>
	/// The local player's points on the blackboard.
	/// </summary>
	public override int Score { get { return Singleton<NetClient>.Instance.ClientBlackboard.GetLocalPlayer().gamePoints; } }

	//-------------------------------------------------------------------------
	// Mission flow
	//-------------------------------------------------------------------------

	protected override void OnStartMission()
	{
		m_screenState = Singleton<NetClient>.Instance.ClientBlackboard.ScreenState;
		Singleton<NetClient>.Instance.BlackboardUpdated += OnBlackboardUpdated;
		// Each match starts with an empty powerup slot.
		GUIPiece.Get<GUIPiece_GamePowerup>().Reset();
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		Singleton<NetClient>.Instance.BlackboardUpdated -= OnBlackboardUpdated;
		if (result == StopMissionResult.Finish)
		{
			GUIScreen_GameNetPodium podiumScreen = GUIScreen.Get<GUIScreen_GameNetPodium>();
			podiumScreen.FinishedShowingPodium += OnFinishedShowingPodium;
			StartCoroutine(ShowPodium());
		}
		else
		{
			base.OnStopMission(result);
		}
	}

	/// <summary>
	/// The challenge screens stay up for their show durations, then the game screen returns.
	/// </summary>
	protected override void OnUpdateMission()
	{
		GUIScreen_GameNetChallengeIntro introScreen = GUIScreen.Get<GUIScreen_GameNetChallengeIntro>();
		GUIScreen_GameNetChallengeResult resultScreen = GUIScreen.Get<GUIScreen_GameNetChallengeResult>();
		if ((introScreen.IsOpen && introScreen.TimeSinceOpen >= introScreen.TotalShowDuration)
			|| (resultScreen.IsOpen && resultScreen.TimeSinceOpen >= resultScreen.TotalShowDuration))
		{
			GUIScreenManager.PopToScreen(GUIScreen.Get<GUIScreen_Game>());
		}
	}

	protected override void OnPauseMission()
	{
		GUIScreenManager.PushScreen<GUIScreen_GamePause>();
	}

	protected override void OnResumeMission()
	{
		GUIScreenManager.PopToScreen(GUIScreen.Get<GUIScreen_Game>());
	}

	protected override void OnGameLoaded()
	{
		InvokeSpawnPlayer();
		GUIScreenManager.SetScreen<GUIScreen_Game>();
	}

	protected override void OnPlayerSpawned()
	{
	}

	/// <summary>
	/// The game goes on until the blackboard ends it, so the player comes back.
	/// </summary>
	protected override void OnPlayerKilled()
	{
		InvokeSpawnPlayer();
	}

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		GUIPiece.Get<GUIPiece_GameNetPoints>().Show();
		GUIPiece.Get<GUIPiece_GamePowerup>().Show();
	}

	//-------------------------------------------------------------------------
	// Blackboard
	//-------------------------------------------------------------------------

	private void OnBlackboardUpdated(ClientBlackboard blackboard)
	{
		BlackboardScreenState screenState = blackboard.ScreenState;
		if (screenState == m_screenState)
		{
			return;
		}
		m_screenState = screenState;

		if (!blackboard.IsInGame)
		{
			Finish();
			return;
		}

		switch (screenState)
		{
		case BlackboardScreenState.Challenge:
			GUIScreenManager.PushScreen<GUIScreen_GameNetChallengeIntro>();
			break;
		case BlackboardScreenState.Points:
			GUIScreenManager.PushScreen<GUIScreen_GameNetChallengeResult>();
			break;
		}
	}

	/// <summary>
	/// The match may end during a screen transition, while the screen manager refuses a new
	/// screen: the podium opens once it is taken.
	/// </summary>
	private IEnumerator ShowPodium()
	{
		while (!GUIScreenManager.SetScreen<GUIScreen_GameNetPodium>())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Leaving the podium leaves the game, with the match's pieces, and brings back the main
	/// mission.
	/// </summary>
	private void OnFinishedShowingPodium()
	{
		GUIScreen.Get<GUIScreen_GameNetPodium>().FinishedShowingPodium -= OnFinishedShowingPodium;
		GUIPiece.Get<GUIPiece_GameNetPoints>().Hide();
		GUIPiece.Get<GUIPiece_GamePowerup>().Hide();
		Singleton<NetClient>.Instance.Disconnect();
		Singleton<MissionManager>.Instance.Load();
		GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
	}
}
