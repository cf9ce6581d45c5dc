using UnityEngine;

/// <summary>
/// Adds nothing to AI yet.
/// </summary>
public class AI_Skier : AI
{
	private void Awake()
	{

	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}
}
