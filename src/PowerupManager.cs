/*
 * Client-side hub for powerups in a location: it exposes the location's powerup list, reports
 * pickups and uses to the network blackboard, and applies powerups that arrive as blackboard
 * messages by instantiating a copy of the named powerup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerupManager : Singleton<PowerupManager>
{
	private List<Powerup> m_powerupList			= null;
	/// <summary>
	/// With no location loaded a new empty list is returned each time, so changes to it are not
	/// kept.
	/// </summary>
	public List<Powerup> PowerupList { get { return m_powerupList != null ? m_powerupList : new List<Powerup>(); } }

	public Action<int, Powerup> ClientPowerupUsed;


	public void ClientPickUpPowerup(Powerup Powerup)
	{
		// Pickups are only reported in multiplayer.
		if (Mission.Instance.IsMultiplayer)
		{
			NetClient.Instance.ClientBlackboard.SetPowerupPickedUp(Powerup);
		}
	}


	public void ClientUsePowerup(Powerup powerup)
	{
		ClientBlackboard board = NetClient.Instance.ClientBlackboard;
		int targetUID;
		switch (powerup.target)
		{

		case PowerupTarget.SingleOther:
		{
			// Uses the player picked in the points UI, or a random player other than the local one
			// when none is picked, then clears the pick so it does not carry to the next use.
			GUIPiece_GameNetPoints netPoints = GUIPiece.Get<GUIPiece_GameNetPoints>();
			targetUID = netPoints.PowerupTargetPlayerUID;
			if (targetUID == 0)
			{
				targetUID = board.GetRandomPlayerUID(board.GetLocalPlayer().uid);
			}
			netPoints.PowerupTargetPlayerUID = 0;
		}
		break;

		case PowerupTarget.Leader:
		{
			targetUID = board.GetLeaderUID(board.GetLocalPlayer().uid);
		}
		break;

		default:
		{
			targetUID = 0;
		}
		break;

		}

		board.SetPowerupUsed(targetUID);
        powerup.OnPowerupUsed();
		
		if (ClientPowerupUsed != null)
		{
			ClientPowerupUsed(targetUID, powerup);
		}
	}


	public Powerup FindPowerup(string name)
	{
		// Matches on the object name and returns the first hit.
		return (m_powerupList != null) ? m_powerupList.Find(p => p.name == name) : null;
	}


	private void OnClientBlackboardMessage(BlackboardMessage message)
	{
		switch (message.type)
		{
		case BlackboardMessageType.ApplyPowerup:
		{
			Powerup pUp = this.FindPowerup(message.dataString);
			if (pUp)
			{
				// The effect runs on this copy parented to the manager, and the message's integer
				// is passed on as the owner UID.
				Powerup pUpCopy = TransformUtils.Instantiate<Powerup>(pUp, transform);
				pUpCopy.OnPowerupApplied(message.dataInt);
			}
		}
		break;
		}
	}


	private void OnLocationLoaded()
	{
		m_powerupList = Location.Instance.spawnSettings.powerups;
	}


	private void OnLocationUnloaded()
	{
		m_powerupList = null;
	}


	protected override void Awake()
	{
		base.Awake();
		Location.Loaded += OnLocationLoaded;
		Location.Unloaded += OnLocationUnloaded;
	}


	private void Start()
	{
		NetClient.Instance.BlackboardMessageReceived += this.OnClientBlackboardMessage;
	}
	
	private void Update()
	{
		if (NetClient.Instance.IsConnected)
		{
		}
	}
}
