using UnityEngine;

public class Modifier_PlayerAttachNode : Modifier_PlayerBase
{
	public string attachNodeName;
	public bool locked;

	/// <summary>
	/// Matches nodes by GameObject name.
	/// </summary>
	private bool CheckAttachNode(AttachNode attachNode)
	{
		return attachNode.name == attachNodeName;
	}

#region Player Modifier functions
	protected override void ApplyToPlayer(Player player)
	{
		var attachNode = player.FindLastAttachNode(CheckAttachNode);
		if (attachNode) {
			// Forces the node's locked value for as long as the callback stays subscribed.
			// RemoveFromPlayer looks the node up again, so it only detaches if the same last node
			// is still found.
			attachNode.locked.callback += ModifyLocked;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		var attachNode = player.FindLastAttachNode(CheckAttachNode);
		if (attachNode) {
			attachNode.locked.callback -= ModifyLocked;
		}
	}
#endregion

	private void ModifyLocked(ref bool val)
	{
		val = locked;
	}
}
