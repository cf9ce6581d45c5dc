using UnityEngine;

/// <summary>
/// Podium entry for one player's final game placement.
/// </summary>
public class GUIElement_GameNetPodiumPlacement : GUIElement_Base
{
	public UILabel nameLabel;
	public GUILabelTheme localNameLabelTheme;
	public GUILabelTheme remoteNameLabelTheme;
	public GUILabelTheme disconnectedNameLabelTheme;
	public UISprite costumeSprite;
	public UISprite placementSprite;
	public string[] placementSpriteNames;

	private int m_playerUID;

	public int Placement { get; private set; }
	public bool IsLocalPlayer { get { return m_playerUID == NetManager.Instance.LocalPlayerUID; } }

	public void Setup(BlackboardPlayer player)
	{
		m_playerUID = player.uid;

		nameLabel.text = player.displayName;
		nameLabel.ApplyTheme(GetNameLabelTheme(player));

		costumeSprite.spriteName = player.GetAvatarIconName();

		// Disconnected players' avatars are dimmed to 30% brightness.
		float colorMultiplier = player.connectionState == BlackboardPlayer.ConnectionState.Connected ? 1f : 0.3f;
		costumeSprite.color = new Color(colorMultiplier, colorMultiplier, colorMultiplier);

		Placement = player.gamePlacement;

		// Placement is treated as 1-based; placements past the sprite list hide the sprite, and a
		// placement of 0 or below would index out of range.
		if(Placement - 1 < placementSpriteNames.Length)
		{
			placementSprite.enabled = true;
			placementSprite.spriteName = placementSpriteNames[Placement - 1];
		}
		else
		{
			placementSprite.enabled = false;
		}
	}

	private GUILabelTheme GetNameLabelTheme(BlackboardPlayer player)
	{
		if(player.uid == NetManager.Instance.LocalPlayerUID)
		{
			return localNameLabelTheme;
		}
		else if(player.connectionState == BlackboardPlayer.ConnectionState.Connected)
		{
			return remoteNameLabelTheme;
		}
		else
		{
			return disconnectedNameLabelTheme;
		}
	}
}
