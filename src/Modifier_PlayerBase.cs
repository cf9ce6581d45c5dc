using System.Collections.Generic;
using UnityEngine;

public abstract class Modifier_PlayerBase : Modifier
{
	public bool oneShot;
	public List<string> playerCategories = new List<string>();	// if empty, affects all players

	private bool m_hasApplied = false;

#region Player Modifier functions
	protected virtual void ApplyToPlayer(Player player) { }

	protected virtual void RemoveFromPlayer(Player player) { }
#endregion

#region Monobehaviour functions
	protected override void OnEnable()
	{
		PlayerManager.PlayerAdded += OnPlayerAdded;
		PlayerManager.PlayerRemoved += OnPlayerRemoved;

		m_hasApplied = false;

		// Deferred by one frame so that a player spawned this frame goes through PlayerAdded
		// first, avoiding a double apply.
		Invoke("DoInitialCheck", 0f);
	}

	private void DoInitialCheck()
	{
		// If we missed the player being added, manually add to the current player
		if (!m_hasApplied && Player.Instance) {
			OnPlayerAdded(Player.Instance, null);
		}
	}

	protected override void OnDisable()
	{
		CancelInvoke();

		PlayerManager.PlayerAdded -= OnPlayerAdded;
		PlayerManager.PlayerRemoved -= OnPlayerRemoved;

		// Only the current player is unapplied. Other players the effect was applied to keep their
		// callbacks.
		if (Player.Instance) {
			// Unapply to remove all effects
			OnPlayerRemoved(Player.Instance);
		}
	}
#endregion

	protected bool ShouldModifyPlayer(Player player)
	{
		return playerCategories.Count == 0 || playerCategories.Contains(player.category);
	}
	
	private void OnPlayerAdded(Player player, Player oldPlayer)
	{
		// A one-shot modifier applies to the first matching player only, but it is reset on each
		// enable.
		if (oneShot && m_hasApplied) {
			return;
		}
		if (ShouldModifyPlayer(player)) {
			ApplyToPlayer(player);
			m_hasApplied = true;
		}
	}

	private void OnPlayerRemoved(Player player)
	{
		if (ShouldModifyPlayer(player)) {
			RemoveFromPlayer(player);
		}
	}
}
