using UnityEngine;

public class Modifier_SpawnParamsPreventSpawning : Modifier_List<Modifier_SpawnParamsPreventSpawning>
{
	public string		category;

	/// <summary>
	/// True as soon as one active instance matches the category.
	/// </summary>
	public static bool Test(string category)
	{
		for(int i = 0; i < Modifier_List<Modifier_SpawnParamsPreventSpawning>.Instances.Count; ++ i)
		{
			Modifier_SpawnParamsPreventSpawning modifier = Modifier_List<Modifier_SpawnParamsPreventSpawning>.Instances[i];
			if(modifier.category == category)
			{
				return true;
			}
		}
		
		return false;
	}
}
