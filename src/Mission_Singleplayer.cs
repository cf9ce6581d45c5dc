using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The standard single player run: the player rides until killed, scoring stunt points (times
/// the combo) and working on the mission's challenges and those of the equipped items. The
/// challenge instances live as long as the mission, so the hub can show them between runs.
/// </summary>
public class Mission_Singleplayer : Mission
{
	/// <summary>
	/// How many unfinished challenges are worked on at once.
	/// </summary>
	[Header("Singleplayer")]
	public int maxActiveChallenges = 3;

	private List<Challenge> m_challengeInstances = new List<Challenge>();
	private int m_score;

	public override bool IsMultiplayer { get { return false; } }
	public override bool EnablePowerups { get { return false; } }
	public override bool ShowDistanceSigns { get { return true; } }
	public override bool ShowBestDistanceSign { get { return true; } }
	public override bool AllowSecondChanceItem { get { return true; } }
	public override bool AllowItemChallenges { get { return true; } }

	public override int Score { get { return m_score; } }

	/// <summary>
	/// The first unfinished challenges of the current direction (normal or mirrored), up to
	/// maxActiveChallenges, mission challenges first.
	/// </summary>
	public override List<Challenge> GenerateChallengeList()
	{
		List<Challenge> challengeList = new List<Challenge>();
		foreach (Challenge challenge in m_challengeInstances)
		{
			if (challengeList.Count >= maxActiveChallenges)
			{
				break;
			}
			if (!challenge.IsComplete && challenge.mirrorMode == MirrorMode)
			{
				challengeList.Add(challenge);
			}
		}
		return challengeList;
	}

	public override void OnInstantiated()
	{
		base.OnInstantiated();
		CreateChallenges();
	}

	/// <summary>
	/// Replaces the challenge instances with fresh ones from the saved state: the mission's own,
	/// then those of the equipped items.
	/// </summary>
	private void CreateChallenges()
	{
		foreach (Challenge challenge in m_challengeInstances)
		{
			DestroyChallenge(challenge);
		}
		m_challengeInstances.Clear();

		foreach (Challenge challenge in challenges)
		{
			m_challengeInstances.Add(InstantiateChallenge(challenge, true));
		}
		if (AllowItemChallenges)
		{
			foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
			{
				Item equippedItem = itemSet.EquippedItem;
				if (equippedItem && equippedItem.challenges != null)
				{
					foreach (Challenge challenge in equippedItem.challenges)
					{
						m_challengeInstances.Add(InstantiateChallenge(challenge, true));
					}
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	// Mission flow
	//-------------------------------------------------------------------------

	protected override void OnStartMission()
	{
		// The equipment may have changed in the hub since the last run.
		CreateChallenges();

		m_score = 0;
		Singleton<StuntManager>.Instance.Reset();
		Singleton<StuntManager>.Instance.PointsAdded += OnPointsAdded;
		Singleton<StuntManager>.Instance.ComboBroken += OnComboBroken;

		GUIPiece.Get<GUIPiece_GameScore>().SetScore(Score);
		GUIPiece.Get<GUIPiece_GameChallengeList>().SetChallenges(GenerateChallengeList(), ChallengeManager.Instance.AutoShowChallenges);
	}

	/// <summary>
	/// A finished run ends on game over, except the credits mission's (the temporary one), which
	/// ends on the credits: their home button leads through the restart screen back to the main
	/// mission.
	/// </summary>
	protected override void OnStopMission(StopMissionResult result)
	{
		Singleton<StuntManager>.Instance.PointsAdded -= OnPointsAdded;
		Singleton<StuntManager>.Instance.ComboBroken -= OnComboBroken;
		if (result == StopMissionResult.Finish && IsTemporary)
			GUIScreenManager.SetScreen<GUIScreen_GameCredits>();
		else
			base.OnStopMission(result);
	}

	protected override void OnUpdateMission()
	{
		GUIPiece.Get<GUIPiece_GameNotification>().SetScore(Score);
	}

	protected override void OnPauseMission()
	{
		GUIScreenManager.PushScreen<GUIScreen_GamePause>();
	}

	protected override void OnResumeMission()
	{
		GUIScreenManager.PopToScreen(GUIScreen.Get<GUIScreen_Game>());
	}

	/// <summary>
	/// The load screen, with its starting boosters, stays up while the camera eases to the start
	/// over the starting mount's spawn delay; the game screen opens with the player.
	/// </summary>
	protected override void OnGameLoaded()
	{
		InvokeSpawnPlayer();
	}

	/// <summary>
	/// The mission's threat starts each run behind the player just spawned.
	/// </summary>
	protected override void OnPlayerSpawned()
	{
		GUIScreenManager.SetScreen<GUIScreen_Game>();
		foreach (Modifier_Threat threat in GetComponentsInChildren<Modifier_Threat>())
		{
			threat.enabled = false;
			threat.enabled = true;
		}
		GUIPiece.Get<GUIPiece_GameChallengeList>().ShowForGame();
	}

	/// <summary>
	/// A single player run ends with the player.
	/// </summary>
	protected override void OnPlayerKilled()
	{
		Finish();
	}

	//-------------------------------------------------------------------------
	// Screens
	//-------------------------------------------------------------------------

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		GUIPiece.Get<GUIPiece_GameNotification>().ShowForGame();
	}

	protected override void OnPauseScreenOpening(GUIScreen screen)
	{
		GUIPiece.Get<GUIPiece_GameNotification>().ShowForPause();
		GUIPiece.Get<GUIPiece_GameChallengeList>().ShowForPause();
	}

	//-------------------------------------------------------------------------
	// Score
	//-------------------------------------------------------------------------

	/// <summary>
	/// Stunt points fly to the score display first; they count once they land.
	/// </summary>
	private void OnPointsAdded(int points, int combo, string description, bool ignited)
	{
		GUIPiece.Get<GUIPiece_GameScore>().AddStuntPoints(points, combo, description, ignited, OnStuntPointsLanded);
	}

	private void OnStuntPointsLanded(int points, int combo)
	{
		m_score += points * combo;
		GUIPiece.Get<GUIPiece_GameScore>().SetScore(m_score, true);
	}

	private void OnComboBroken()
	{
		GUIPiece.Get<GUIPiece_GameScore>().BreakCombo();
	}
}
