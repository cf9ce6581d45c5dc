using UnityEngine;

/// <summary>
/// Something that directional input can be sent to (a button or the screen manager).
/// </summary>
public interface IGUINavigatable
{
	/// <summary>
	/// Handles a move in the given direction; isRepeat is true for auto-repeat of a held input.
	/// Returns true if the move was used.
	/// </summary>
	bool Navigate(GUINavigationDir navigationDir, bool isRepeat);

	Transform GetTransform();
}
