/// <summary>
/// Difficulty conversions.
/// </summary>
public static class DifficultyUtils
{
	/// <summary>
	/// The difficulty stored as its int value.
	/// </summary>
	public static Difficulty DifficultyFromInt(int value)
	{
		return (Difficulty)value;
	}
}
