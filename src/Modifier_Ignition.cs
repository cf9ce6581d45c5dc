using UnityEngine;

/// <summary>
/// Ignites the player once per enable, waiting in Update until a player exists.
/// </summary>
public class Modifier_Ignition : Modifier
{
	public FlamePowerup.Level ignitionLevel = FlamePowerup.Level.Yellow;

	private bool m_hasTriggered = false;

#region Monobehaviour functions
	protected override void OnEnable()
	{
		m_hasTriggered = false;
	}

	protected override void OnDisable()
	{
	}

	private void Update()
	{
		if (!m_hasTriggered && Player.Instance) {
			Player.Instance.Ignite(ignitionLevel);
			m_hasTriggered = true;
		}
	}
#endregion
}
