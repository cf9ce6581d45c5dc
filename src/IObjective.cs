/// <summary>
/// Something the player can complete for stars or a reward: a challenge, a mission medal or a
/// starting mount. Lists of unfinalised objectives are shown on the rank screen.
/// </summary>
public interface IObjective
{
	string IconName { get; }
	
	/// <summary>
	/// The text shown for the objective (challenges translate it, medals give the term).
	/// </summary>
	string Description { get; }
	
	bool IsComplete { get; }
	
	/// <summary>
	/// The stars given once the objective is finalised; zero when it gives a Reward instead.
	/// </summary>
	int RewardStars { get; }
	
	Reward Reward { get; }
}
