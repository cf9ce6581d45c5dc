// Stand-in for GoKit (the tweening library): the ease types the game names. EaseOutQuad,
// EaseOutSine and LinearInOut are names the game uses beside the stock ones.

/// <summary>
/// Easing curves a tween can follow.
/// </summary>
public enum GoEaseType
{
	Linear,
	LinearInOut,
	SineIn,
	SineOut,
	SineInOut,
	QuadIn,
	QuadOut,
	QuadInOut,
	CubicOut,
	CubicInOut,
	QuartIn,
	QuintIn,
	QuintOut,
	ExpoOut,
	ElasticOut,
	BackIn,
	BackOut,
	BackInOut,
	Punch,
	EaseOutQuad,
	EaseOutSine
}
