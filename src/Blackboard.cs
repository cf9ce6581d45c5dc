using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class Blackboard : MonoBehaviour
{
	public const int MAX_PLAYERS = 4;

	public string ServerName { get { return m_serverName; } }
	public BlackboardScreenState ScreenState { get { return m_screenState; } }
	/// <summary>
	/// Loading, Pause, Points and Challenge also count as in game, not only Game.
	/// </summary>
	public bool IsInGame { get { return ScreenState == BlackboardScreenState.Loading || ScreenState == BlackboardScreenState.Game || ScreenState == BlackboardScreenState.Pause || ScreenState == BlackboardScreenState.Points || ScreenState == BlackboardScreenState.Challenge; } }
	public int Countdown { get { return m_countdown; } }
	public int CountdownCancelPlayerUID { get { return m_countdownCancelPlayerUID; } }
	public string MissionName { get { return m_missionName; } }
	public bool HasChallenge { get { return !string.IsNullOrEmpty(m_challengeName); } }
	public string ChallengeName { get { return m_challengeName; } }
	public float ChallengeEndTime { get { return m_challengeEndTime; } }
	public bool ChallengeFailOnComplete { get { return m_challengeFailOnComplete; } }
	public bool ChallengeIsFinal { get { return m_challengeIsFinal; } }
	public bool EnablePowerups { get { return m_enablePowerups; } }
	/// <summary>
	/// A player UID of 0 means no one has paused.
	/// </summary>
	public bool IsPaused { get { return m_pausePlayerUID != 0; } }
	public List<BlackboardPlayer> Players { get { return m_players; } }

	public BlackboardPlayer FindPlayerByUID(int playerUID)
	{
		return m_players.Find(p => p.uid == playerUID);
	}
	
	/// <summary>
	/// Picks a random connected player other than excludeUID. Returns 0 when there is none, so 0
	/// must never be a real UID.
	/// </summary>
	public int GetRandomPlayerUID(int excludeUID)
	{
		List<BlackboardPlayer> players = m_players.FindAll(p => p.uid != excludeUID && p.connectionState == BlackboardPlayer.ConnectionState.Connected);
		
		if(players.Count > 0)
		{
			int playerIndex = UnityEngine.Random.Range(0, players.Count);
			return players[playerIndex].uid;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns a random player among those tied on top points. An excludeUID of 0 excludes nobody.
	/// </summary>
	public int GetLeaderUID(int excludeUID)
	{
		if(m_players.Count > 0)
		{
			// Starting at -1 lets a top score of 0 still find a leader.
			int highestPoints = -1;
			
			m_players.ForEach(delegate(BlackboardPlayer p)
			{
				if(excludeUID == 0 || excludeUID != p.uid)
				{
					highestPoints = Mathf.Max(p.gamePoints, highestPoints);
				}
				
				return;
			});
			
			List<BlackboardPlayer> players = m_players.FindAll(p => p.gamePoints == highestPoints && p.uid != excludeUID);
			
			if(players.Count > 0)
			{
				int playerIndex = UnityEngine.Random.Range(0, players.Count);
				return players[playerIndex].uid;
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Measured on the subclass clock from GetCurrentGameTime, which must match the clock used for
	/// the start time.
	/// </summary>
	public float GetElapsedMissionTime()
	{
		return GetCurrentGameTime() - m_missionStartTime;
	}

	public bool IsAnyPlayerWinner()
	{
		return m_players.Find(p => p.isWinner) != null;
	}

	public abstract float GetCurrentGameTime();
	public abstract bool IsChallengeResolved();

	/// <summary>
	/// Leaves the countdown cancel player and pause reason untouched.
	/// </summary>
	public virtual void Reset()
	{
		m_serverName = string.Empty;
		m_lastUpdateTime = 0.0f;
		m_screenState = BlackboardScreenState.Lobby;
		m_countdown = 0;
		m_missionName = string.Empty;
		m_missionStartTime = 0.0f;
		m_challengeName = string.Empty;
		m_challengeEndTime = 0.0f;
		m_challengeFailOnComplete = false;
		m_challengeIsFinal = false;
		m_challengeIsResolved = false;
		m_enablePowerups = false;
		m_players.Clear();
		m_pausePlayerUID = 0;
	}

	protected string			m_serverName				= string.Empty;

	protected float				m_lastUpdateTime;
	protected BlackboardScreenState m_screenState			= BlackboardScreenState.Lobby;
	protected int				m_countdown					= 0;
	protected int				m_countdownCancelPlayerUID	= 0;
	protected string			m_missionName				= string.Empty;
	protected float				m_missionStartTime			= 0.0f;
	protected string			m_challengeName				= string.Empty;
	protected float				m_challengeEndTime			= 0.0f;
	protected bool				m_challengeFailOnComplete	= false;
	protected bool				m_challengeIsFinal			= false;
	protected bool				m_challengeIsResolved		= false;
	protected bool				m_enablePowerups			= false;
	protected List<BlackboardPlayer> m_players				= new List<BlackboardPlayer>();
	protected int				m_pausePlayerUID			= 0;
	protected NetPauseReason	m_pauseReason				= NetPauseReason.None;
}
