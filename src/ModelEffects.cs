using UnityEngine;

/// <summary>
/// Turns particle emission on and off with the component, without stopping particles already alive.
/// </summary>
public class ModelEffects : ModelDecoration
{
	public ParticleSystem[] particleSystems;

	public override ModelDecorationCategory Category
	{
		get
		{
			return ModelDecorationCategory.Effects;
		}
	}

	private void OnEnable()
	{
		// Every array entry must be assigned. A null entry throws here.
		for (int i = 0; i < this.particleSystems.Length; i++)
		{
			ParticleSystem.EmissionModule emission = this.particleSystems[i].emission;
			emission.enabled = true;
		}
	}

	private void OnDisable()
	{
		for (int i = 0; i < this.particleSystems.Length; i++)
		{
			ParticleSystem.EmissionModule emission = this.particleSystems[i].emission;
			emission.enabled = false;
		}
	}
}
