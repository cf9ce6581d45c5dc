using UnityEngine;

public class Modifier_PlayerTrickMultiplier : Modifier_PlayerBase
{
	public float trickScoreMultiplier = 2.0f;
	
	/// <summary>
	/// Hooks the global trick scorer while enabled, not per player. A factor of 2 doubles each
	/// trick's score multiplier.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		Stunt_Trick.Instance.scoreMultiplier.multiplyCallback += ModifyTrickScore;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		Stunt_Trick.Instance.scoreMultiplier.multiplyCallback -= ModifyTrickScore;
	}
	
	private void ModifyTrickScore(ref float val)
	{
		val *= trickScoreMultiplier;
	}
}
