using System;
using UnityEngine;

public class Item_Booster : Item
{
	/******** Exposed Attributes ********/
	[HeaderAttribute("Booster")]
	public string buttonTextureName;
	
	/******** Static Instance ********/
	public static Item_Booster Instance;
	
	/******** Events ********/
	public static Action<Item_Booster> Used;
	
	/******** Exposed Attributes ********/
		
	/// <summary>
	/// The maximum number of this item allowed to be owned at once
	/// </summary>
	public int maxCount = 5;
	
	/******** Properties ********/

	/// <summary>
	/// Gets a value indicating whether this instance is unlocked
	/// </summary>
	/// <value><c>true</c> if unlocked; otherwise, <c>false</c>.</value>
	public override bool Unlocked
	{
		get { return true; } // boosters are "unlocked" from the start
	}

	/// <summary>
	/// Gets a value indicating whether this instance is purchasable.
	/// </summary>
	/// <value><c>true</c> if this instance is purchasable; otherwise, <c>false</c>.</value>
	public override bool Purchasable
	{
		get
		{
			// Buying stops at maxCount held, which is 5 by default.
			return CurrentCount < maxCount;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is giftable.
	/// </summary>
	/// <value><c>true</c> if this instance is giftable; otherwise, <c>false</c>.</value>
	public override bool IsGiftable
	{
		get
		{
			return false; // boosters are not ever offered as special gifts
		}
	}
	
	/// <summary>
	/// Gets the number of this booster item currently on hand for the user.
	/// </summary>
	/// <returns>The count.</returns>
	public int CurrentCount
	{
		get
		{
			return SaveGameManager.GetItem(name).Count;
		}
	}
	
	/// <summary>
	/// Gets the current progress for this instance
	/// </summary>
	public virtual float CurrentProgress
	{
		get
		{
			return 0f;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance can currently be used by the player
	/// </summary>
	public virtual bool CanUse
	{
		get
		{
			return true;
		}
	}

	/******** Methods ********/
	
	private void OnMissionStopped()
	{
		Destroy(gameObject);
	}
	
	protected virtual void Awake()
	{
		// Use() clones this object, so the clone's Awake overwrites Instance. Subclass Awake
		// effects also run on the clone.
		Instance = this;
		// Any live booster is destroyed when the mission stops. The handler is removed in
		// OnDestroy.
		Mission.Stopped += OnMissionStopped;
	}
	
	protected virtual void OnDestroy()
	{
		Mission.Stopped -= OnMissionStopped;
	}
	
	public void Use()
	{
		if (CanUse)
		{
			// The clone carries out the effect. One unit is then consumed from the saved count.
			Instantiate(gameObject);
			SaveGameManager.ConsumeItem(name);
			HasBeenUsed = true;
			if (Used != null)
			{
				Used.Invoke(this);
			}
		}
	}
	
	/// <summary>
	/// Self-destructs the instance if progress reaches zero.
	/// </summary>
	protected virtual void LateUpdate()
	{
		// Base CurrentProgress is always 0, so a subclass must override it or the booster destroys
		// itself on its first LateUpdate.
		if (CurrentProgress == 0f)
		{
			Destroy(gameObject);
		}
	}
}
