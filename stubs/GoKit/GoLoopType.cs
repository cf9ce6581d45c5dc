// Stand-in for GoKit (the tweening library): how a tween with several iterations repeats.

/// <summary>
/// RestartFromBeginning plays every iteration forwards; PingPong plays every odd iteration
/// backwards.
/// </summary>
public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}
