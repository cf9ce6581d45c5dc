/// <summary>
/// What is left of the player once the threat has caught it: it takes no more damage, does no
/// tricks and can't die again.
/// </summary>
public class Player_Dead : Player
{
	public override bool CanDieByAvalanche()
	{
		return false;
	}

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
