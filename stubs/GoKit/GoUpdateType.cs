// Stand-in for GoKit (the tweening library): which frame step advances a tween.

/// <summary>
/// Update and LateUpdate advance by the scaled frame time; TimeScaleIndependentUpdate advances in
/// Update by the unscaled frame time.
/// </summary>
public enum GoUpdateType
{
	Update,
	LateUpdate,
	TimeScaleIndependentUpdate
}
