using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Something given to the player: coins, tokens, boosters, an item and so on. Rewards are
/// components set up in the inspector (medal rewards, gift lists) or added at runtime by the
/// GiftManager. GiveToPlayer credits the save game; the caller saves.
/// </summary>
public abstract class Reward : MonoBehaviour
{
	/// <summary>
	/// The model shown when the reward is opened.
	/// </summary>
	[Header("Reward")]
	public GUIModel model;
	
	/// <summary>
	/// The bundles the model needs.
	/// </summary>
	public List<Bundle> bundles;
	
	/// <summary>
	/// The model shown when the reward is opened. Subclasses may take it from what they give.
	/// </summary>
	public virtual GUIModel Model
	{
		get { return model; }
	}
	
	/// <summary>
	/// The bundles to load before the model is shown; may be null.
	/// </summary>
	public virtual List<Bundle> Bundles
	{
		get { return bundles; }
	}
	
	/// <summary>
	/// A short text naming the reward in analytics events, e.g. "coins_500".
	/// </summary>
	public abstract string AnalyticsDescription { get; }
	
	/// <summary>
	/// Credits the reward to the save game. The transaction id (may be empty) ties the credit to
	/// its source, so a reward given twice under one id is only counted once.
	/// </summary>
	public abstract void GiveToPlayer(string transactionId);
}
