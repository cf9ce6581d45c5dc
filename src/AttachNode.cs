using UnityEngine;

/// <summary>
/// A place on a player (or a follower) where one Attachment sits, found by its GameObject name.
/// A locked node takes no new attachment.
/// </summary>
public class AttachNode : MonoBehaviour
{
	public ModifiableBool locked = false;

	/// <summary>
	/// The attachment sitting on this node, or null.
	/// </summary>
	public Attachment Attachment { get; set; }
}
