using UnityEngine;

public class Modifier_PlayerTrickCoins : Modifier_PlayerBase
{
	public GameObject		effect;
	public int				coinsPerTrick = 1;

	protected override void OnEnable()
	{
		base.OnEnable();
		Player.TrickFinished += OnPlayerTrickFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.TrickFinished -= OnPlayerTrickFinished;
	}

	private void OnPlayerTrickFinished(Player player, Player.Trick trick, bool success)
	{
		// Failed tricks earn nothing. Unlike the hazard modifier, the effect is spawned without a
		// null check.
		if(success && ShouldModifyPlayer(player))
		{
			Mission.Instance.AddCoins(coinsPerTrick);
			Pool.Spawn(effect, player.transform.position, player.transform.rotation);
		}
	}
}
