/// <summary>
/// Which feet an animation's footstep event is for.
/// </summary>
public enum FootstepType
{
	Front,
	Back,
}
