using System.Collections.Generic;
using UnityEngine;


public class Modifier_PlayerFlameDelay : Modifier
{
	[Tooltip("The amount to add for the glide duration before next level is ignited")]
	public float delayToAdd = 1f;
	[Tooltip("The flame level the player is currently on")]
	public FlamePowerup.Level level;

	public List<string> playerCategories = new List<string>();

	private Stunt_Glide.GlideLevel GetGlideLevel(Stunt_Glide.GlideDescriptor descriptor)
	{
		// Glide levels are indexed by flame level; a level past the array end yields null and is
		// skipped.
		if (descriptor.glideLevels.Length > (int)level) {
			return descriptor.glideLevels[(int)level];
		}
		return null;
	}

	/// <summary>
	/// Only the first descriptor with a matching category is used. This assumes
	/// Stunt_Glide.Instance already exists at enable time.
	/// </summary>
	private Stunt_Glide.GlideLevel GetGlideLevel(string playerCategory)
	{
		var glide = Stunt_Glide.Instance;
		for (int i = 0; i < glide.descriptors.Length; ++i) {
			var desc = glide.descriptors[i];
			if (desc.category == playerCategory) {
				return GetGlideLevel(desc);
			}
		}
		return null;
	}

#region Monobehaviour functions
	/// <summary>
	/// Each matching category's level gets its own subscription, so a category listed twice adds
	/// the delay twice.
	/// </summary>
	protected override void OnEnable()
	{
		foreach (var playerCategory in playerCategories) {
			var glide = GetGlideLevel(playerCategory);
			if (glide != null) {
				glide.minGlideDuration.addCallback += ModifyGlideDelay;
			}
		}
	}

	protected override void OnDisable()
	{
		foreach (var playerCategory in playerCategories) {
			var glide = GetGlideLevel(playerCategory);
			if (glide != null) {
				glide.minGlideDuration.addCallback -= ModifyGlideDelay;
			}
		}
	}
#endregion

	private void ModifyGlideDelay(ref float val)
	{
		val += delayToAdd;
	}
}
