using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Brings the match's shared state to the screen. It follows the NetClient: when the blackboard
/// moves to Loading it starts the multiplayer mission the blackboard names; during the game it
/// shows the current challenge in the net challenge piece (in a challenge attack, the
/// challenge-attack piece with its round timer) and pauses with the other players;
/// when the connection drops it opens the reconnect screen, or the disconnected screen when the
/// match itself is gone. A powerup the local player throws flies to its target's row. The local
/// player's pausing and resuming go back to the blackboard.
/// </summary>
public class NetManager : MonoBehaviour
{
	public static NetManager Instance { get; private set; }

	/// <summary>
	/// The missions a match can play, found by the blackboard's mission name; the first is played
	/// when the blackboard names none.
	/// </summary>
	[Header("Missions")]
	public List<Mission> multiplayerMissions = new List<Mission>();

	/// <summary>
	/// Localisation terms of the disconnected screen; its content term is contentTermPrefix
	/// followed by the NetDisconnectReason.
	/// </summary>
	[Header("Disconnected screen")]
	public string disconnectedTitleTerm = "NET_DISCONNECTED_TITLE";
	public string disconnectedContentTermPrefix = "NET_DISCONNECTED_";

	private bool m_wasPaused;
	private Challenge m_attackChallenge;
	private float m_attackChallengeDuration;

	/// <summary>
	/// The local player's UID in the match; 0 when not in one.
	/// </summary>
	public int LocalPlayerUID { get { return Singleton<NetClient>.Instance.ClientBlackboard.LocalPlayerUID; } }

	/// <summary>
	/// A multiplayer mission is loaded and running.
	/// </summary>
	private bool IsInMultiplayerGame { get { return Mission.Instance && Mission.Instance.IsMultiplayer && Mission.Instance.IsRunning; } }

	//-------------------------------------------------------------------------
	// NetClient and PowerupManager events
	//-------------------------------------------------------------------------

	private void OnBlackboardUpdated(ClientBlackboard blackboard)
	{
		if (blackboard.ScreenState == BlackboardScreenState.Loading && !(Mission.Instance && Mission.Instance.IsMultiplayer))
		{
			StartMission(blackboard.MissionName);
			return;
		}

		if (!IsInMultiplayerGame)
		{
			return;
		}

		UpdateChallengePiece(blackboard);

		// Another player paused.
		if (blackboard.ScreenState == BlackboardScreenState.Pause && !Mission.Instance.IsPaused)
		{
			m_wasPaused = true;
			Mission.Instance.Pause();
		}
	}

	private void OnDisconnected(NetDisconnectReason reason)
	{
		// A failed retry is the reconnect screen's own business.
		if (!IsInMultiplayerGame || GUIScreen.Get<GUIScreen_GameNetReconnect>().IsOpen)
		{
			return;
		}

		if (reason == NetDisconnectReason.ConnectionLost)
		{
			GUIScreenManager.PushScreen<GUIScreen_GameNetReconnect>();
		}
		else
		{
			GUIScreen_GameNetDisconnected disconnectedScreen = GUIScreen.Get<GUIScreen_GameNetDisconnected>();
			disconnectedScreen.Setup(disconnectedTitleTerm, disconnectedContentTermPrefix + reason.ToString().ToUpperInvariant(), reason.ToString(), GUIScreen.Get<GUIScreen_GameRestart>());
			GUIScreenManager.PushScreen(disconnectedScreen);
		}
	}

	/// <summary>
	/// A powerup the local player used flies from the powerup slot to the row of the player it
	/// was used on.
	/// </summary>
	private void OnClientPowerupUsed(int targetUID, Powerup powerup)
	{
		GUIElement_GameNetPlayerPoints targetPlayer = GUIPiece.Get<GUIPiece_GameNetPoints>().FindPlayer(targetUID);
		if (targetPlayer)
		{
			targetPlayer.ReceivePowerup(powerup, GUIPiece.Get<GUIPiece_GamePowerup>().powerupIcon);
		}
	}

	//-------------------------------------------------------------------------
	// Private methods
	//-------------------------------------------------------------------------

	private void StartMission(string missionName)
	{
		Mission mission = multiplayerMissions.Find(m => m.name == missionName);
		if (!mission && multiplayerMissions.Count > 0)
		{
			mission = multiplayerMissions[0];
		}
		if (mission)
		{
			Singleton<MissionManager>.Instance.StartTemporaryMission(mission);
		}
	}

	/// <summary>
	/// The piece shows the blackboard's challenge, one of the mission's challenges, while there is
	/// one, with the pause overlay while the match is paused.
	/// </summary>
	private void UpdateChallengePiece(ClientBlackboard blackboard)
	{
		GUIPiece_GameNetChallenge challengePiece = GUIPiece.Get<GUIPiece_GameNetChallenge>();
		Challenge challenge = null;
		if (blackboard.HasChallenge)
		{
			challenge = System.Array.Find(Mission.Instance.GetComponentsInChildren<Challenge>(true), c => c.name == blackboard.ChallengeName);
		}

		if (Mission.Instance is Mission_MultiplayerChallengeAttack)
		{
			UpdateChallengeAttackPiece(blackboard, challenge);
		}
		else if (challenge)
		{
			challengePiece.ShowChallenge(challenge);
			if (blackboard.IsPaused)
			{
				challengePiece.ShowPauseTransition();
			}
			else
			{
				challengePiece.HidePauseTransition();
			}
		}
		else if (challengePiece.IsShowing)
		{
			challengePiece.Hide();
		}
	}

	/// <summary>
	/// In a challenge attack each round's challenge shows in the challenge-attack piece with the
	/// time left of the round; when the round ends the piece shows the points the local player
	/// made in it.
	/// </summary>
	private void UpdateChallengeAttackPiece(ClientBlackboard blackboard, Challenge challenge)
	{
		GUIPiece_GameChallengeAttack attackPiece = GUIPiece.Get<GUIPiece_GameChallengeAttack>();
		if (challenge != m_attackChallenge)
		{
			if (challenge)
			{
				attackPiece.Show();
				attackPiece.SetChallenge(challenge);
				m_attackChallengeDuration = blackboard.ChallengeEndTime - blackboard.GetCurrentGameTime();
			}
			else
			{
				attackPiece.ShowChallengePoints(blackboard.GetLocalPlayer().challengePoints);
				attackPiece.HideChallenge();
			}
			m_attackChallenge = challenge;
		}

		if (m_attackChallenge && m_attackChallengeDuration > 0.0f)
		{
			attackPiece.UpdateTimer((blackboard.ChallengeEndTime - blackboard.GetCurrentGameTime()) / m_attackChallengeDuration);
		}
	}

	//-------------------------------------------------------------------------
	// MonoBehaviour
	//-------------------------------------------------------------------------

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		Singleton<NetClient>.Instance.BlackboardUpdated += OnBlackboardUpdated;
		Singleton<NetClient>.Instance.Disconnected += OnDisconnected;
		Singleton<PowerupManager>.Instance.ClientPowerupUsed += OnClientPowerupUsed;
	}

	private void OnDestroy()
	{
		if (Singleton<NetClient>.Instance)
		{
			Singleton<NetClient>.Instance.BlackboardUpdated -= OnBlackboardUpdated;
			Singleton<NetClient>.Instance.Disconnected -= OnDisconnected;
		}
		if (Singleton<PowerupManager>.Instance)
		{
			Singleton<PowerupManager>.Instance.ClientPowerupUsed -= OnClientPowerupUsed;
		}
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The local player's pause screen opening or closing pauses or resumes the whole match.
	/// </summary>
	private void Update()
	{
		bool isPaused = IsInMultiplayerGame && Mission.Instance.IsPaused;
		if (isPaused == m_wasPaused)
		{
			return;
		}
		m_wasPaused = isPaused;

		ClientBlackboard blackboard = Singleton<NetClient>.Instance.ClientBlackboard;
		if (isPaused && blackboard.ScreenState == BlackboardScreenState.Game)
		{
			blackboard.SetScreenState(BlackboardScreenState.Pause);
		}
		else if (!isPaused && blackboard.ScreenState == BlackboardScreenState.Pause)
		{
			blackboard.SetScreenState(BlackboardScreenState.Game);
		}
	}
}
