using UnityEngine;

public class Modifier_PlayerHitHazardCoins : Modifier_PlayerBase
{
	public string[] hazardCategories;
	public GameObject effect;
	public int coinsPerHazardHit = 5;

	/// <summary>
	/// Subscribes for as long as the component is enabled, not per player. ShouldModifyPlayer
	/// filters each event.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		Player.HitHazard += OnPlayerHitHazard;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.HitHazard -= OnPlayerHitHazard;
	}

	private void OnPlayerHitHazard(Player player, Hazard hazard, Player.HitHazardInfo info)
	{
		// An empty or null category list awards nothing. A null list throws inside CheckCategory.
		if(ShouldModifyPlayer(player) && CheckCategory(hazard.category, hazardCategories))
		{
			Mission.Instance.AddCoins(coinsPerHazardHit);

			if(effect)
			{
				Pool.Spawn(effect, player.transform.position, player.transform.rotation);
			}
		}
	}

	/// <summary>
	/// Exact, case-sensitive match against each listed category.
	/// </summary>
	private bool CheckCategory(string category, string[] inCategories)
	{
		foreach(string inCategory in inCategories)
		{
			if(category == inCategory)
			{
				return true;
			}
		}
		
		return false;
	}
}
