using UnityEngine;

/// <summary>
/// Result row for one player after a challenge; holds only inspector settings for colours, sounds
/// and point animation timings.
/// </summary>
public class GUIElement_GameNetPlayerChallengeResult : GUIElement_Base
{
	public UILabel nameLabel;
	public UISprite costumeSprite;
	public UISprite tickSprite;
	public UISprite crossSprite;
	public UILabel addedPointsLabel;

	public Color colorLocalPlayer = new Color(1f, 0.78f, 0f);
	public Color colorRemotePlayer = Color.white;
	public Color colorDisconnectedPlayer = new Color(0.63f, 0.63f, 0.63f);

	public Sound showAddedPointsSound;
	public Sound applyAddedPointsSound;
	public Sound applyZeroPointsSound;

	public Color colorAddPoints = new Color(0.25f, 1f, 0f);
	public Color colorSamePoints = Color.white;
	public Color colorRemovePoints = new Color(1f, 0.15f, 0f);
	public float showAddedPointsDuration = 0.4f;
	public float applyAddedPointsDuration = 0.8f;
	public float applyAddedPointsScale = 2.5f;
	public float hideAddedPointsDuration = 0.25f;

	/// <summary>
	/// Shown in place of the local player's own name.
	/// </summary>
	public const string LocalPlayerDisplayName = "You";
}
