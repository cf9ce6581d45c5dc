using UnityEngine;

public class Modifier_SpawnParamsIgnoreRequiredDistance : Modifier_List<Modifier_SpawnParamsIgnoreRequiredDistance>
{
	public string		category;

	/// <summary>
	/// True if any enabled instance names this category. An empty instance list means false.
	/// </summary>
	public static bool Test(string category)
	{
		for(int i = 0; i < Modifier_List<Modifier_SpawnParamsIgnoreRequiredDistance>.Instances.Count; ++ i)
		{
			Modifier_SpawnParamsIgnoreRequiredDistance modifier = Modifier_List<Modifier_SpawnParamsIgnoreRequiredDistance>.Instances[i];
			if(modifier.category == category)
			{
				return true;
			}
		}

		return false;
	}
}
