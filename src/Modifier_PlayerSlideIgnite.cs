using UnityEngine;

public class Modifier_PlayerSlideIgnite : Modifier_PlayerBase
{
	public string collisionCategory = "rock";
	public FlamePowerup.Level minLevel = FlamePowerup.Level.Yellow;
	private bool m_isSliding;

	/// <summary>
	/// Subscribes to static events, so contacts from any player set the flag. Takeoff then ignites
	/// the player passed to it.
	/// </summary>
	protected override void ApplyToPlayer(Player player)
	{
		m_isSliding = false;
		Player.Collided -= OnContact;
		Player.LeftGround -= OnTakeoff;
		Player.Collided += OnContact;
		Player.LeftGround += OnTakeoff;
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Player.Collided -= OnContact;
		Player.LeftGround -= OnTakeoff;
	}
	
	/// <summary>
	/// A contact with the matching category only marks sliding. Ignition waits until the player
	/// leaves the ground.
	/// </summary>
	private void OnContact(Player player, Actor.ContactInfo contactInfo)
	{
		if(contactInfo.collisionHandler && contactInfo.collisionHandler.category == collisionCategory)
		{
			m_isSliding = true;
		}
	}

	private void OnTakeoff(Player player)
	{
		// Clearing the flag makes it ignite once per slide, not on every takeoff.
		if(m_isSliding)
		{
			player.Ignite(minLevel);
			m_isSliding = false;
		}
	}
}
