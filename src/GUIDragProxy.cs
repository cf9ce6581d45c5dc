using System;
using UnityEngine;

public class GUIDragProxy : MonoBehaviour
{
	public Action<bool> Pressed;
	public Action<Vector2> Dragged;

	/// <summary>
	/// Pressing and dragging are forwarded to whoever subscribed, with nothing happening when no
	/// one has.
	/// </summary>
	private void OnPress(bool pressed)
	{
		if (Pressed != null)
		{
			Pressed(pressed);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (Dragged != null)
		{
			Dragged(delta);
		}
	}
}
