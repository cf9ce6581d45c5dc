using UnityEngine;

/// <summary>
/// An effect that can be let die out: emission stops first, and the effect despawns once the
/// particles already out have had time to fade.
/// </summary>
public class FXEmissionController : MonoBehaviour
{
	[Tooltip("Seconds from stopping emission to despawning")]
	public float despawnDelay = 2.0f;

	private ParticleSystem[] m_particleSystems;

	public void Despawn()
	{
		CancelInvoke();
		Pool.Despawn(gameObject);
	}

	public void DisableEmissionAndDespawn()
	{
		SetEmissionEnabled(false);
		Invoke("Despawn", despawnDelay);
	}

	private void SetEmissionEnabled(bool enabled)
	{
		foreach (ParticleSystem particleSystem in m_particleSystems)
		{
			ParticleSystem.EmissionModule emission = particleSystem.emission;
			emission.enabled = enabled;
		}
	}

	private void Awake()
	{
		m_particleSystems = GetComponentsInChildren<ParticleSystem>(true);
	}

	/// <summary>
	/// A reused effect starts emitting again.
	/// </summary>
	private void OnEnable()
	{
		SetEmissionEnabled(true);
	}

	private void OnDisable()
	{
		CancelInvoke();
	}
}
