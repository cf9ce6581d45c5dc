using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Asset describing how a mission starts on a mount: the player prefab to spawn (on the mount),
/// an optional NPC shown before it and the delays between them.
/// </summary>
public class StartingMount : ScriptableObject
{
	[Header("Player")]
	public Player playerPrefab;
	/// <summary>
	/// Seconds from the start of the spawn until the player appears.
	/// </summary>
	public float playerSpawnDelay;
	public List<Attachment> playerAttachments = new List<Attachment>();
	
	[Header("NPC")]
	public GameObject npc;
	/// <summary>
	/// Without an NPC of its own, show the equipped player's NPC.
	/// </summary>
	public bool useDefaultPlayerNPC;
	public float npcSpawnDelay;
	public Vector3 npcOffset;
	
	/// <summary>
	/// Title screen NPC spawns left out while this mount is selected.
	/// </summary>
	[Header("Title")]
	public List<SpawnParams> excludeTitleSpawnParams = new List<SpawnParams>();
}
