/// <summary>
/// The game difficulty the player picks in the hub. Stored as an int in the save game and in
/// leaderboard extra data, so the values must keep their order.
/// </summary>
public enum Difficulty
{
	Easy = 0,
	Hard = 1,
}
