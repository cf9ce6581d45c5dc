using UnityEngine;

public class Modifier_PlayerRecovery : Modifier_PlayerBase
{
	public float recoveryTimeToAdd = -1.0f;

	/// <summary>
	/// With the default of -1, recovery time is one second shorter. Nothing is undone on removal,
	/// so applying this again shortens it again.
	/// </summary>
	protected override void ApplyToPlayer(Player player)
	{
		Player_Tumble tumble = player as Player_Tumble;
		if(tumble)
		{
			tumble.AddRecoveryTime(recoveryTimeToAdd);
		}

		Player_Piledrive piledrive = player as Player_Piledrive;
		if(piledrive)
		{
			piledrive.AddRecoveryTime(recoveryTimeToAdd);
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{

	}
}
