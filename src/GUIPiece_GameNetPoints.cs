/*
 * Keeps a list of per-player score elements in step with the network blackboard, refreshing it on
 * each blackboard update event while the piece is shown. Clicking a player marks a single powerup
 * target, and speech messages are routed to that player's speech bubble.
 */
using UnityEngine;

public class GUIPiece_GameNetPoints : GUIPiece
{
	// Child widgets.
	public GUITransition nameTransition;
	public GUIElementList playerPointsList;
	
	// Config.
	public int playerSpacingNormal = 510;
	public int playerSpacingCramped = 480;

	// Properties.
	public int PowerupTargetPlayerUID 
	{
		get
		{
			var player = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(e => e.IsPowerupTarget);
			// A value of 0 means no element is marked.
			return (player != null) ? player.PlayerUID : 0;
		}
		set
		{
			var playerAlreadyMarked = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(e => e.IsPowerupTarget);
			// Setting the UID that is already marked does nothing. Otherwise every mark is
			// cleared, and only an element with a matching UID gets marked.
			if (playerAlreadyMarked == null || playerAlreadyMarked.PlayerUID != value)
			{
				playerPointsList.ForEachElement<GUIElement_GameNetPlayerPoints>(e => e.IsPowerupTarget = false);
				var player = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(e => e.PlayerUID == value);
				if (player != null)
				{
					player.IsPowerupTarget = true;
				}
			}
		}
	}

	// Methods.
	public void ShowNames()
	{
		nameTransition.Show();
	}
	
	public void HideNames()
	{
		nameTransition.Hide();
	}

    public GUIElement_GameNetPlayerPoints FindPlayer(int playerUID)
    {
        return playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.PlayerUID == playerUID);
    }

	void UpdatePoints()
	{
		ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;
		
		foreach (BlackboardPlayer player in clientBlackboard.Players)
		{
			// Find element for player.
			var pointsElement = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.PlayerUID == player.uid);
			if (pointsElement != null)
			{
				pointsElement.UpdateStatus(clientBlackboard, player);
			}
			else
			{
				// Add new player.
				pointsElement = playerPointsList.AddElement<GUIElement_GameNetPlayerPoints>();
				pointsElement.Setup(clientBlackboard, player);
				
				// Handle powerup target input.
				pointsElement.button.Clicked = OnPlayerClicked;
			}
		}

		// Remove players that are no longer there.
		playerPointsList.RemoveAllElements<GUIElement_GameNetPlayerPoints>(e => clientBlackboard.Players.Find(p => p.uid == e.PlayerUID) == null);
		
		// Sort elements: local player first, then by name and id.
		playerPointsList.SortElements<GUIElement_GameNetPlayerPoints>((a, b) => 
		{
			// Comparing b to a puts the local player (true) first, then names sort ascending, with
			// the UID breaking ties.
			int cmp = b.IsLocalPlayer.CompareTo(a.IsLocalPlayer);
			if (cmp == 0)
			{
				cmp = a.PlayerName.CompareTo(b.PlayerName);
				if (cmp == 0)
				{
					cmp = a.PlayerUID.CompareTo(b.PlayerUID);
				}
			}
			return cmp;
		});

		// Revert to compact separation if too many players.
		var camera = MainCamera.Instance.GetComponent<Camera>();
		// For example, a 4:3 screen (aspect 1.333) with 4 or more players uses the 480 spacing.
		bool cramped = camera.aspect <= 4.0f / 3.0f && clientBlackboard.Players.Count >= 4;
		playerPointsList.elementOffset.x = cramped ? playerSpacingCramped : playerSpacingNormal;
		playerPointsList.UpdateElementPositions();
	}

	void OnPlayerClicked(GUIButton button)
	{
		var player = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.button == button);
		if (player != null)
		{
			// Toggle powerup.
			bool disablePowerup = player.IsPowerupTarget;
			if (player.IsLocalPlayer)
			{
				disablePowerup = true;
			}

			if (Mission.Instance && !Mission.Instance.EnablePowerups)
			{
				disablePowerup = true;
			}

			PowerupTargetPlayerUID = disablePowerup ? 0 : player.PlayerUID;
		}
	}
	
	void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		UpdatePoints();
	}

	void OnClientBlackboardMessage(BlackboardMessage message)
	{
		if (message.type == BlackboardMessageType.Speech)
		{
			ShowSpeechBubble(message.dataInt, message.dataString, message.extraDataString);
		}
	}

	void ShowSpeechBubble(int playerUID, string speechText, string speechParameter)
	{
		var player = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.PlayerUID == playerUID);
		if (player != null)
		{
			player.GetComponent<GUISpeechBubble>().ShowSpeech(speechText, speechParameter);
		}
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		
		// The list is rebuilt from scratch before subscribing, so the first update event finds
		// every element already in place.
		playerPointsList.ClearElements();
		UpdatePoints();
		
		Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
		Singleton<NetClient>.Instance.BlackboardMessageReceived += OnClientBlackboardMessage;
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		
		// Unsubscribing here pairs with the subscriptions in OnShowing, so a hidden piece gets no
		// updates.
		Singleton<NetClient>.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
		Singleton<NetClient>.Instance.BlackboardMessageReceived -= OnClientBlackboardMessage;
	}
}
