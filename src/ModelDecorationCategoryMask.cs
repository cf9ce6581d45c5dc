using System;

/// <summary>
/// A set of decoration categories: bit 1 &lt;&lt; category for each.
/// </summary>
[Flags]
public enum ModelDecorationCategoryMask
{
	Effects = 1 << (int)ModelDecorationCategory.Effects,
}
