using UnityEngine;

public class Modifier_PlayerSnowball : Modifier_PlayerBase
{
	public float lifetimeMultiplier = 1.0f;
	public float	growRateMultiplier = 1.0f;

	/// <summary>
	/// Lifetime is scaled only for a Player_Snowball and grow rate only for an Actor_Snowball. The
	/// two checks are independent, so one can apply without the other. The default multipliers of 1
	/// leave both unchanged.
	/// </summary>
	protected override void ApplyToPlayer(Player player)
	{
		Player_Snowball player_snowball = player as Player_Snowball;
		if(player_snowball)
		{
			player_snowball.breakSettings.lifeTime.multiplyCallback += ModifySnowballLifetime;
		}
		
		Actor_Snowball actor_snowball = player.Actor as Actor_Snowball;
		if(actor_snowball)
		{
			actor_snowball.growRate.multiplyCallback += ModifySnowballGrowRate;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Player_Snowball player_snowball = player as Player_Snowball;
		if(player_snowball)
		{
			player_snowball.breakSettings.lifeTime.multiplyCallback -= ModifySnowballLifetime;
		}
		
		Actor_Snowball actor_snowball = player.Actor as Actor_Snowball;
		if(actor_snowball)
		{
			actor_snowball.growRate.multiplyCallback -= ModifySnowballGrowRate;
		}
	}
	
	private void ModifySnowballLifetime(ref float val)
	{
		val *= lifetimeMultiplier;
	}
	
	private void ModifySnowballGrowRate(ref float val)
	{
		val *= growRateMultiplier;
	}
}
