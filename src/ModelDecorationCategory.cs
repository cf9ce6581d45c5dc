/// <summary>
/// Kind of model decoration. Each value is a bit index into ModelDecorationCategoryMask.
/// </summary>
public enum ModelDecorationCategory
{
	Effects,
}
