/// <summary>
/// Where a target score shown during a run comes from: a friend's (or the personal) best, or a
/// mission medal.
/// </summary>
public enum TargetScoreSource
{
	Friend,
	Medal,
}
