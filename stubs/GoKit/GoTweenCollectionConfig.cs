// Stand-in for GoKit (the tweening library): settings of a GoTweenChain.

/// <summary>
/// Iterations and update type of a chain.
/// </summary>
public class GoTweenCollectionConfig
{
	internal int m_iterations = 1;
	internal GoLoopType m_loopType = GoLoopType.RestartFromBeginning;
	internal GoUpdateType m_updateType = Go.defaultUpdateType;

	/// <summary>
	/// -1 repeats for ever.
	/// </summary>
	public GoTweenCollectionConfig setIterations(int iterations, GoLoopType loopType)
	{
		m_iterations = iterations;
		m_loopType = loopType;
		return this;
	}

	public GoTweenCollectionConfig setUpdateType(GoUpdateType updateType)
	{
		m_updateType = updateType;
		return this;
	}
}
