/*
 * When applied with a local player present, instantiates the missile prefab under this object's
 * root and hands the owner UID to its PowerupOwner, if it has one.
 */
using UnityEngine;

public class Powerup_Missile : Powerup
{
	public GameObject prefab;


	private void OnEnable()
	{
	}

	
	public override void OnPowerupApplied(int ownerPlayer)
	{
		base.OnPowerupApplied(ownerPlayer);

		if (!Player.Instance)
		{
			return;
		}

		GameObject instance = TransformUtils.Instantiate(prefab, transform.root, false);
		if (!instance)
		{
			return;
		}

		PowerupOwner powerupOwner = instance.GetComponent<PowerupOwner>();
		if (powerupOwner)
		{
			powerupOwner.OwnerPlayerUID = OwnerPlayerUID;
		}
	}


	private void OnDestroy()
	{
	}

} // Powerup_Missile
