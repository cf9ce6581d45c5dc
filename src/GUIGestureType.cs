/// <summary>
/// A swipe the screen manager recognises (from touch or from directional input) and hands to the
/// current screen.
/// </summary>
public enum GUIGestureType
{
	SwipeLeft,
	SwipeRight,
	SwipeUp,
	SwipeDown
}
