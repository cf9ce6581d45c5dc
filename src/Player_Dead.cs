/// <summary>
/// What is left of the player once the threat has caught it: it takes no more damage and does no
/// tricks.
/// </summary>
public class Player_Dead : Player
{
	public override bool TakeDamage(DamageFlags flags)
	{
		return false;
	}

	public override void StartTrick(TrickDirection direction)
	{
	}

	public override float LiftInput
	{
		set
		{
		}
	}
}
