using UnityEngine;

public class Modifier_SpawnParamsMaxActiveSpawns : Modifier_List<Modifier_SpawnParamsMaxActiveSpawns>
{
	public string		category;
	public float		maxActiveSpawnsMultiplier = 2.0f;

	/// <summary>
	/// Multiplies together every matching instance's factor. Two instances at 2 give 4. With no
	/// match the result is 1.
	/// </summary>
	public static float GetValue(string category)
	{
		float number = 1.0f;
		for(int i = 0; i < Modifier_List<Modifier_SpawnParamsMaxActiveSpawns>.Instances.Count; ++ i)
		{
			Modifier_SpawnParamsMaxActiveSpawns modifier = Modifier_List<Modifier_SpawnParamsMaxActiveSpawns>.Instances[i];
			if(modifier.category == category)
			{
				number *= modifier.maxActiveSpawnsMultiplier;
			}
		}
		
		return number;
	}
}
