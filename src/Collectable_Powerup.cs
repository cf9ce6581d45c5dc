/// <summary>
/// A powerup pickup of a match (the mission's powerup chains). Collected, it flies into the
/// powerup slot, whose roulette picks the powerup the player gets.
/// </summary>
public class Collectable_Powerup : Collectable
{
	protected override void OnCollect(Player player)
	{
		GUIPiece.Get<GUIPiece_GamePowerup>().OnPickUpPowerup(gameObject);
	}
}
