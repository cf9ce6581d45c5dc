using UnityEngine;

public class Modifier_SpawnParamsSeparationMultiplier : Modifier_List<Modifier_SpawnParamsSeparationMultiplier>
{
	public string		category;
	public SpawnLayer	spawnLayer;
	public float		separationMultiplier = 2.0f;

	/// <summary>
	/// Same product as the max-spawn version. Two matches at 2 and 3 give 6, and no match gives 1.
	/// </summary>
	public static float GetValue(string category)
	{
		float number = 1.0f;
		for(int i = 0; i < Modifier_List<Modifier_SpawnParamsSeparationMultiplier>.Instances.Count; ++ i)
		{
			Modifier_SpawnParamsSeparationMultiplier modifier = Modifier_List<Modifier_SpawnParamsSeparationMultiplier>.Instances[i];
			if(modifier.category == category)
			{
				number *= modifier.separationMultiplier;
			}
		}

		return number;
	}

	protected override void OnEnable()
	{
		// Runs after base registration so the recalculation sees this instance. The same holds for
		// removal in OnDisable.
		base.OnEnable();
		SpawnManager spawner = SpawnManager.GetInstance(this.spawnLayer);
		spawner.RecalculateSeparation(this.category);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		SpawnManager spawner = SpawnManager.GetInstance(this.spawnLayer);
		spawner.RecalculateSeparation(this.category);
	}

}
