using UnityEngine;

/// <summary>
/// Asset (loaded from "Players/&lt;name&gt;") naming what makes up one playable character: the
/// player prefab, the attachment showing it riding a mount, and the NPC shown before it spawns.
/// </summary>
public class PlayerReference : ScriptableObject
{
	public Player playerPrefab;
	public Attachment playerAttachment;
	public GameObject npcPrefab;
}
