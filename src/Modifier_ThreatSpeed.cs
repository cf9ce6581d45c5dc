using UnityEngine;

public class Modifier_ThreatSpeed : Modifier_List<Modifier_ThreatSpeed>
{
	public float heightIncrease				= 5.0f;
	public float closeSpeedMultiplier		= 1.25f;
	public float closeSpeedIncrease			= 5.0f;
	public float farSpeedMultiplier			= 2.0f;
	public float farSpeedIncrease			= 5.0f;

	/// <summary>
	/// Increases add up across instances, starting at 0. Two defaults give a height increase of 10.
	/// </summary>
	public static float CombinedHeightIncrease
	{
		get
		{
			float value = 0.0f;
			
			for(int i = 0; i < Modifier_List<Modifier_ThreatSpeed>.Instances.Count; ++ i)
			{
				Modifier_ThreatSpeed instance = Modifier_List<Modifier_ThreatSpeed>.Instances[i];
				value += instance.heightIncrease;
			}
			
			return value;
		}
	}

	/// <summary>
	/// Multipliers compound, starting at 1. Two defaults give 1.25 * 1.25 = 1.5625.
	/// </summary>
	public static float CombinedCloseSpeedMultiplier
	{
		get
		{
			float value = 1.0f;
			
			for(int i = 0; i < Modifier_List<Modifier_ThreatSpeed>.Instances.Count; ++ i)
			{
				Modifier_ThreatSpeed instance = Modifier_List<Modifier_ThreatSpeed>.Instances[i];
				value *= instance.closeSpeedMultiplier;
			}
			
			return value;
		}
	}

	public static float CombinedCloseSpeedIncrease
	{
		get
		{
			float value = 0.0f;
			
			for(int i = 0; i < Modifier_List<Modifier_ThreatSpeed>.Instances.Count; ++ i)
			{
				Modifier_ThreatSpeed instance = Modifier_List<Modifier_ThreatSpeed>.Instances[i];
				value += instance.closeSpeedIncrease;
			}
			
			return value;
		}
	}

	/// <summary>
	/// With two default instances, 2 * 2 = 4. With no instances the multiplier is 1.
	/// </summary>
	public static float CombinedFarSpeedMultiplier
	{
		get
		{
			float value = 1.0f;
			
			for(int i = 0; i < Modifier_List<Modifier_ThreatSpeed>.Instances.Count; ++ i)
			{
				Modifier_ThreatSpeed instance = Modifier_List<Modifier_ThreatSpeed>.Instances[i];
				value *= instance.farSpeedMultiplier;
			}
			
			return value;
		}
	}

	public static float CombinedFarSpeedIncrease
	{
		get
		{
			float value = 0.0f;
			
			for(int i = 0; i < Modifier_List<Modifier_ThreatSpeed>.Instances.Count; ++ i)
			{
				Modifier_ThreatSpeed instance = Modifier_List<Modifier_ThreatSpeed>.Instances[i];
				value += instance.farSpeedIncrease;
			}

			return value;
		}
	}
}
