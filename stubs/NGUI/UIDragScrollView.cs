// Stand-in for NGUI (the UI toolkit): passes presses and drags on its object to a scroll view.
using UnityEngine;

/// <summary>
/// Put on a draggable item inside a scroll view.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	private void OnPress(bool pressed)
	{
		if (scrollView && enabled)
		{
			scrollView.Press(pressed);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (scrollView && enabled)
		{
			scrollView.Drag(delta);
		}
	}
}
