/// <summary>
/// Random number bookkeeping.
/// </summary>
public static class RandomUtils
{
	/// <summary>
	/// The seed UnityEngine.Random started the current session with, recorded at start-up so a
	/// run can be told apart from (or repeated like) another.
	/// </summary>
	public static int InitialSeed { get; set; }
}
