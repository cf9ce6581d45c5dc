using System;
using UnityEngine;

public class GUIButton_PopAndPushScreen : GUIButton
{
	[Serializable]
	public class StateColours
	{
		public UISprite sprite = null;
		public Color normalColour = Color.white;
		public Color activeColour = Color.yellow;
	}

	public GUIScreen screen;
	public StateColours stateColours;

	public override void DoClick()
	{
		GUIScreenManager.PopAndPushScreen(this.screen);
	}

	/// <summary>
	/// Recolours every frame so the sprite follows the screen's open state whatever opened it.
	/// </summary>
	private void Update()
	{
		if(stateColours.sprite != null)
		{
			// Looks the screen up by name; needs screen set and a matching screen to exist.
			stateColours.sprite.color = GUIScreen.Find(screen.name).IsOpen ? stateColours.activeColour : stateColours.normalColour;
		}
	}
}
