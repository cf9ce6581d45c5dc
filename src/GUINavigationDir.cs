/// <summary>
/// A direction of controller / keyboard navigation between GUI elements.
/// </summary>
public enum GUINavigationDir
{
	Up,
	Down,
	Left,
	Right
}
