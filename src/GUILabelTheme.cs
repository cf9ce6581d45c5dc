using UnityEngine;

/// <summary>
/// Colour theme for UILabels
/// </summary>
public class GUILabelTheme : ScriptableObject 
{
	public UIFont bitmapFont;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.grey;
	public UILabel.Effect effectStyle;
	public Vector2 effectDistance = new Vector2(2, 2);
	public Color effectColor = Color.black;
	public Color color = Color.white;
	public int spacingX;
	public int spacingY;
	
	/// <summary>
	/// Copies stylistic attributes from the specified label into this theme.
	/// </summary>
	/// <param name='label'>
	/// Label.
	/// </param>
	public void CopyFromLabel(UILabel label)
	{
		// Fields here mirror ApplyToLabel and MatchesLabel; add any new styling field to all three
		// so a copied theme round-trips.
		bitmapFont = label.bitmapFont;
		applyGradient = label.applyGradient;
		gradientTop = label.gradientTop;
		gradientBottom = label.gradientBottom;
		effectStyle = label.effectStyle;
		effectDistance = label.effectDistance;
		effectColor = label.effectColor;
		color = label.color;
		spacingX = label.spacingX;
		spacingY = label.spacingY;
	}
	
	/// <summary>
	/// Applies this theme to the specified label.
	/// </summary>
	/// <param name='label'>
	/// Label.
	/// </param>
	public void ApplyToLabel(UILabel label)
	{
		label.bitmapFont = bitmapFont;
		label.applyGradient = applyGradient;
		label.gradientTop = gradientTop;
		label.gradientBottom = gradientBottom;
		label.effectStyle = effectStyle;
		label.effectDistance = effectDistance;
		label.effectColor = effectColor;
		label.color = color;
		label.spacingX = spacingX;
		label.spacingY = spacingY;
	}
	
	/// <summary>
	/// Returns true if the specified label is using all the same styling values contained in this theme.
	/// </summary>
	/// <param name='label'>
	/// Label.
	/// </param>
	public bool MatchesLabel(UILabel label)
	{
		// Colours and vectors use Unity's == operators, which compare with a small tolerance
		// rather than exactly.
		return 
			bitmapFont == label.bitmapFont &&
			applyGradient == label.applyGradient &&
			gradientTop == label.gradientTop &&
			gradientBottom == label.gradientBottom &&
			effectStyle == label.effectStyle &&
			effectDistance == label.effectDistance &&
			effectColor == label.effectColor &&
			color == label.color &&
			spacingX == label.spacingX &&
			spacingY == label.spacingY;
	}
}

/// <summary>
/// Extension methods for UILabel.
/// </summary>
public static class UILabelExtension 
{
	/// <summary>
	/// Applies the theme to this label.
	/// </summary>
	/// <param name='label'>
	/// Label.
	/// </param>
	/// <param name='theme'>
	/// Theme.
	/// </param>
	public static void ApplyTheme(this UILabel label, GUILabelTheme theme)
	{
		// Plain wrapper so themes can be applied as label.ApplyTheme(theme).
		theme.ApplyToLabel(label);
	}
}
