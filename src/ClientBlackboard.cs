using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// The client's copy of the match blackboard. Its NetClient fills it from the server's state on
/// every sync; the local player's own changes (the powerup held and used, being dead, the screen
/// state it reports) go back to the server through it. Times are on the server's match clock.
/// </summary>
public class ClientBlackboard : Blackboard
{
	private NetClient m_netClient;
	private int m_localPlayerUID;
	private float m_serverTimeOffset;

	// The local player's own state, reported on each sync and kept over the server's echo of it.
	private string m_powerupName = string.Empty;
	private bool m_isDead;
	private BlackboardPlayer.PingState m_pingState = BlackboardPlayer.PingState.Low;

	// A screen state this client set, reported until the server's state shows it.
	private bool m_hasScreenStateReport;

	/// <summary>
	/// The local player's UID; 0 until the server has given one.
	/// </summary>
	public int LocalPlayerUID { get { return m_localPlayerUID; } }

	/// <summary>
	/// The server's match clock, in seconds.
	/// </summary>
	public override float GetCurrentGameTime()
	{
		return Time.realtimeSinceStartup + m_serverTimeOffset;
	}

	public override bool IsChallengeResolved()
	{
		return m_challengeIsResolved;
	}

	/// <summary>
	/// Null until the first state of the match has arrived.
	/// </summary>
	public BlackboardPlayer GetLocalPlayer()
	{
		return FindPlayerByUID(m_localPlayerUID);
	}

	/// <summary>
	/// A UID of 0 asks about the local player.
	/// </summary>
	public bool IsPlayerDead(int uid)
	{
		BlackboardPlayer player = FindPlayerByUID(uid != 0 ? uid : m_localPlayerUID);
		return player != null && player.isDead;
	}

	/// <summary>
	/// The powerup the local player holds, or null.
	/// </summary>
	public Powerup GetPowerup()
	{
		return !string.IsNullOrEmpty(m_powerupName) ? Singleton<PowerupManager>.Instance.FindPowerup(m_powerupName) : null;
	}

	public void SetPowerupPickedUp(Powerup powerup)
	{
		m_powerupName = powerup ? powerup.name : string.Empty;
		ApplyLocalPlayerState();
	}

	/// <summary>
	/// Throws the held powerup: the target player gets an ApplyPowerup message naming it, sent by
	/// the local player. A target UID of 0 (a powerup aimed at nobody else) sends it to the local
	/// player. The powerup is no longer held afterwards.
	/// </summary>
	public void SetPowerupUsed(int targetUID)
	{
		BlackboardMessage message = new BlackboardMessage();
		message.type = BlackboardMessageType.ApplyPowerup;
		message.dataString = m_powerupName;
		message.dataInt = m_localPlayerUID;
		m_netClient.SendBlackboardMessage(message, targetUID != 0 ? targetUID : m_localPlayerUID);

		m_powerupName = string.Empty;
		ApplyLocalPlayerState();
	}

	/// <summary>
	/// Moves the whole match to a screen state. Pause records the local player as the one who
	/// paused; any other state clears the pause.
	/// </summary>
	public void SetScreenState(BlackboardScreenState screenState)
	{
		m_screenState = screenState;
		m_pausePlayerUID = screenState == BlackboardScreenState.Pause ? m_localPlayerUID : 0;
		m_pauseReason = screenState == BlackboardScreenState.Pause ? NetPauseReason.PlayerPaused : NetPauseReason.None;
		m_hasScreenStateReport = true;
	}

	public override void Reset()
	{
		base.Reset();
		m_localPlayerUID = 0;
		m_powerupName = string.Empty;
		m_isDead = false;
		m_pingState = BlackboardPlayer.PingState.Low;
		m_hasScreenStateReport = false;
	}

	//-------------------------------------------------------------------------
	// Sync with the server (NetClient)
	//-------------------------------------------------------------------------

	internal void Setup(NetClient netClient, int localPlayerUID)
	{
		m_netClient = netClient;
		m_localPlayerUID = localPlayerUID;
	}

	internal void SetPingState(BlackboardPlayer.PingState pingState)
	{
		m_pingState = pingState;
	}

	/// <summary>
	/// What the local player reports about itself.
	/// </summary>
	internal JObject BuildPlayerReport(string displayName, string avatarName)
	{
		// In game without a spawned player (loading, or between a death and the respawn) the
		// local player counts as dead.
		m_isDead = IsInGame && !Player.Instance;
		JObject report = new JObject();
		report["displayName"] = displayName;
		report["avatarName"] = avatarName;
		report["powerupName"] = m_powerupName;
		report["isDead"] = m_isDead;
		report["pingState"] = (int)m_pingState;
		return report;
	}

	/// <summary>
	/// The screen state this client set, until the server shows it; otherwise null.
	/// </summary>
	internal JObject BuildBoardReport()
	{
		if (!m_hasScreenStateReport)
		{
			return null;
		}
		JObject report = new JObject();
		report["screenState"] = (int)m_screenState;
		report["pausePlayerUID"] = m_pausePlayerUID;
		report["pauseReason"] = (int)m_pauseReason;
		return report;
	}

	/// <summary>
	/// Takes the match's state from a sync answer. A screen state this client set wins over the
	/// server's until the server shows it, so an answer already on its way cannot undo it.
	/// </summary>
	internal void ApplyServerState(JObject state, float roundTripTime)
	{
		m_serverTimeOffset = (float)state["time"] + roundTripTime * 0.5f - Time.realtimeSinceStartup;
		m_lastUpdateTime = GetCurrentGameTime();

		JObject board = (JObject)state["board"];
		BlackboardScreenState screenState = (BlackboardScreenState)((int?)board["screenState"] ?? 0);
		if (m_hasScreenStateReport && screenState == m_screenState)
		{
			m_hasScreenStateReport = false;
		}
		if (!m_hasScreenStateReport)
		{
			m_screenState = screenState;
			m_pausePlayerUID = (int?)board["pausePlayerUID"] ?? 0;
			m_pauseReason = (NetPauseReason)((int?)board["pauseReason"] ?? 0);
		}
		m_serverName = (string)board["serverName"] ?? string.Empty;
		m_countdown = (int?)board["countdown"] ?? 0;
		m_countdownCancelPlayerUID = (int?)board["countdownCancelPlayerUID"] ?? 0;
		m_missionName = (string)board["missionName"] ?? string.Empty;
		m_missionStartTime = (float?)board["missionStartTime"] ?? 0.0f;
		m_challengeName = (string)board["challengeName"] ?? string.Empty;
		m_challengeEndTime = (float?)board["challengeEndTime"] ?? 0.0f;
		m_challengeFailOnComplete = (bool?)board["challengeFailOnComplete"] ?? false;
		m_challengeIsFinal = (bool?)board["challengeIsFinal"] ?? false;
		m_challengeIsResolved = (bool?)board["challengeIsResolved"] ?? false;
		m_enablePowerups = (bool?)board["enablePowerups"] ?? false;

		m_players.Clear();
		foreach (JToken player in (JArray)state["players"])
		{
			m_players.Add(player.ToObject<BlackboardPlayer>());
		}
		ApplyLocalPlayerState();
	}

	/// <summary>
	/// The local player's own state is newer here than in the server's echo of it.
	/// </summary>
	private void ApplyLocalPlayerState()
	{
		BlackboardPlayer localPlayer = GetLocalPlayer();
		if (localPlayer != null)
		{
			localPlayer.powerupName = m_powerupName;
			localPlayer.isDead = m_isDead;
			localPlayer.pingState = m_pingState;
		}
	}
}
