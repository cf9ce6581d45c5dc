using System.Text;

/// <summary>
/// String helpers.
/// </summary>
public static class StringUtils
{
	public static string Concat(params string[] values)
	{
		return string.Concat(values);
	}

	/// <summary>
	/// The text without UTF-16 surrogate characters (emoji and other characters outside the
	/// basic plane), which the game's fonts cannot draw.
	/// </summary>
	public static string StripUnicodeSurrogates(string text)
	{
		StringBuilder builder = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (!char.IsSurrogate(c))
			{
				builder.Append(c);
			}
		}
		return builder.ToString();
	}
}
