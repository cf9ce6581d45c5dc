// Stand-in for GoKit (the tweening library): what a shake moves.

/// <summary>
/// The shake moves the Euler angles.
/// </summary>
public enum GoShakeType
{
	Eulers
}
