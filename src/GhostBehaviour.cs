using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ghost that drifts after the player while it is active. Every enabled ghost is listed in
/// Instances, and GhostSpawned is told about each one as it appears.
/// </summary>
public class GhostBehaviour : MonoBehaviour
{
	public Vector3 followOffset = new Vector3(-6.0f, 3.0f, 0.0f);
	public float followSpeed = 2.0f;

	public static List<GhostBehaviour> Instances = new List<GhostBehaviour>();
	public static Action<GhostBehaviour> GhostSpawned;

	private void OnEnable()
	{
		Instances.Add(this);

		if (GhostSpawned != null)
		{
			GhostSpawned(this);
		}
	}

	private void OnDisable()
	{
		Instances.Remove(this);
	}

	/// <summary>
	/// Eases towards a point offset from the player, so it lags behind and catches up.
	/// </summary>
	private void Update()
	{
		Player player = Player.Instance;

		if (player)
		{
			Vector3 target = player.transform.position + followOffset;
			transform.position = Vector3.Lerp(transform.position, target, Mathf.Clamp01(followSpeed * Time.deltaTime));
		}
	}
}
