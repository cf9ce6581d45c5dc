/*
 * Presents an assigned Challenge as an always-unlocked item that takes its description from that
 * challenge.
 */
using UnityEngine;

public class Item_ChallengeStar : Item
{
	public Challenge Challenge{ get; set; }

	public override string Description
	{
		get
		{
			return Challenge.Description;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			// The item drops out once its challenge is complete or no challenge is set.
			return base.IsAvailable && Challenge != null && !Challenge.IsComplete;
		}
	}
	
	public override bool Unlocked
	{
		get
		{
			return true;
		}
	}
}
