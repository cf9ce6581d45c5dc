using System;
using UnityEngine;

public class Modifier_Threat : Modifier 
{
	public Threat prefab;
	public float startDistance = -200.0f;

	protected override void OnEnable()
	{
		// Without a player there is nowhere to place the threat, so nothing is created.
		if(!Player.Instance)
		{
			return;
		}

		if(Threat.Instance)
		{
			UnityEngine.Object.Destroy(Threat.Instance.gameObject);
		}

		// Create fresh threat at proper height
		Vector3 startPosition = new Vector3(Player.Instance.transform.position.x + startDistance, 0.0f, 0.0f);
		Singleton<PhysicsManager>.Instance.GetGroundHeight(startPosition.x, ref startPosition.y);
		Threat inst = Instantiate(prefab, startPosition, Quaternion.identity) as Threat;
		inst.transform.parent = GameManager.Instance.transform;
	}
	
	/// <summary>
	/// Leaves the spawned threat in place when disabled.
	/// </summary>
	protected override void OnDisable()
	{
	}
}
