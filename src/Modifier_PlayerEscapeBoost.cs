using UnityEngine;

public class Modifier_PlayerEscapeBoost : Modifier_PlayerBase
{
	/// <summary>
	/// Ranges from 0 to 1 and is recomputed every frame. At the near edge of threatDistance, 10 in
	/// the defaults, the full bonus is added; at 30 or beyond, none is. At 20 the ratio is 0.5, so
	/// max speed gains +5.
	/// </summary>
	private float m_ratio = 0f;

	public FloatRange threatDistance = new FloatRange(10f, 30f);
	public float maxSpeedToAdd = 10f;
	public float groundAccelerationToAdd = 10f;

#region Player Modifier functions
	protected override void ApplyToPlayer(Player player)
	{
		player.Actor.basePhysics.maxSpeed.addCallback += ModifyMaxSpeed;

		// Ground acceleration only exists on skier actors; other actors get just the max speed
		// boost.
		var skier = player.Actor as Actor_Skier;
		if (skier) {
			skier.groundPhysics.acceleration.addCallback += ModifyGroundAcceleration;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		player.Actor.basePhysics.maxSpeed.addCallback -= ModifyMaxSpeed;

		var skier = player.Actor as Actor_Skier;
		if (skier) {
			skier.groundPhysics.acceleration.addCallback -= ModifyGroundAcceleration;
		}
	}
#endregion

	private void ModifyMaxSpeed(ref float val)
	{
		val += m_ratio * maxSpeedToAdd;
	}

	private void ModifyGroundAcceleration(ref float val)
	{
		val += m_ratio * groundAccelerationToAdd;
	}

	private void Update()
	{
		m_ratio = 0f;

		if (Player.Instance && Threat.Instance) {
			var distance = Threat.Instance.GetDistanceToPoint(Player.Instance.transform.position);

			m_ratio = 1f - threatDistance.GetNormalisedValue(distance);
		}
	}
}
