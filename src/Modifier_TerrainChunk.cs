public class Modifier_TerrainChunk : Modifier
{
	public string[]			chunkCategories;
	public bool				ignoreRequiredDistance;
	public float			occurancesMultiplier = 1.0f;
			
	/// <summary>
	/// Registration lives with the terrain singleton instead of a static list, so the terrain must
	/// exist before this is enabled.
	/// </summary>
	protected override void OnEnable()
	{
		Singleton<Terrain>.Instance.AddModifier(this);
	}
	
	protected override void OnDisable()
	{
		Singleton<Terrain>.Instance.RemoveModifier(this);
	}
}
