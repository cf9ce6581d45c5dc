using UnityEngine;

/// <summary>
/// Colour theme for GUIButtons
/// </summary>
public class GUIButtonTheme : ScriptableObject 
{
	[Header("Normal")]
	public string normalSpriteName;
	public GUILabelTheme normalContentLabelTheme;
	
	[Header("Pressed")]
	public string pressedSpriteName;
	public GUILabelTheme selectedContentLabelTheme;
	
	[Header("Normal + Focused")]
	public string normalFocusedSpriteName;
	public GUILabelTheme normalFocusedContentLabelTheme;
	
	[Header("Pressed + Focused")]
	public string pressedFocusedSpriteName;
	
	[Header("Normal + Disabled")]
	public string normalDisabledSpriteName;
	
	[Header("Pressed + Disabled")]
	public string pressedDisabledSpriteName;
	
	public GUILabelTheme normalDisabledContentLabelTheme;

	[Header("Size and offset")]
	public Vector2 defaultSpriteSize = new Vector2(512, 512);
	public Vector2 pressedContentOffset = new Vector2(0, -15);
	public float pressedScale = 1;
	public float selectedScale = 1;
	public Color normalContentTintColour = Color.white;

	[Header("Selected")]
	public Color selectedContentTintColour = Color.white;
	public Color normalFocusedContentTintColour = Color.white;
	public Color normalDisabledContentTintColour = Color.white;
	
	/// <summary>
	/// Applies the theme to the specified button based on the state of the button, focus of the button, and wether it is disabled.
	/// </summary>
	/// <param name='button'>
	/// Button to apply theme.
	/// </param>
	/// <param name='state'>
	/// State of button to use.
	/// </param>
	/// <param name='isDisabled'>
	/// If set to <c>true</c> use disabled sprites and colour for content.
	/// </param>
	/// <param name='isFocused'>
	/// If set to <c>true</c> use focused sprites and colour for content.
	/// </param>
	public void ApplyToButton(GUIButton button, GUIButton.State state, bool isDisabled, bool isFocused)
	{
		// On touch screens there is no hover focus, so focus follows the Selected state and the
		// passed-in flag is ignored.
		if (UICamera.currentScheme == UICamera.ControlScheme.Touch)
			isFocused = state == GUIButton.State.Selected;
		
		if (button.sprite)
		{
			// set theme sprite
			switch(state)
			{
			case GUIButton.State.Normal:
				// Focus wins over disabled: a focused, disabled button shows the focused sprite.
				button.sprite.spriteName = isFocused ? normalFocusedSpriteName : isDisabled ? normalDisabledSpriteName : normalSpriteName;
				break;
			case GUIButton.State.Pressed:
				button.sprite.spriteName = isFocused ? pressedFocusedSpriteName : isDisabled ? pressedDisabledSpriteName : pressedSpriteName;
				break;
			case GUIButton.State.Selected:
				// Selected has no disabled sprite and reuses the pressed sprites.
				button.sprite.spriteName = isFocused ? pressedFocusedSpriteName : pressedSpriteName;
				break;
			}
			
			// if we have content, offset that as well
			if (button.content)
			{
				// Pressed and Selected both shift the content; only Normal puts it back at zero.
				Vector3 offset = state == GUIButton.State.Normal
								 ? Vector3.zero
								 : CalculatePressedContentOffset(button.sprite);

				button.content.localPosition = offset;
			}
		}

		// if button does not match theme scale, then scale
		if (pressedScale != 1 || selectedScale != 1)
		{
			// Scaling the content rather than the whole button when content exists keeps the
			// button's sprite at its size.
			Transform scale = button.content ? button.content : button.transform;
			switch (state)
			{
			case GUIButton.State.Normal:
				// Scales are always taken from InitialLocalScale, so repeated calls never
				// compound.
				scale.localScale = button.InitialLocalScale;
				break;
			case GUIButton.State.Pressed:
				scale.localScale = button.InitialLocalScale * pressedScale;
				break;
			case GUIButton.State.Selected:
				scale.localScale = button.InitialLocalScale * selectedScale;
				break;
			}
		}

		// set widget colours
		if (button.contentTintWidgets.Length > 0)
		{
			Color tint = Color.white;
			// Selected is checked first, so a selected button ignores focus and disabled tints.
			if (state == GUIButton.State.Selected)
				tint = selectedContentTintColour;
			else if (isFocused)
				tint = normalFocusedContentTintColour;
			else if (isDisabled)
				tint = normalDisabledContentTintColour;
			else
				tint = normalContentTintColour;
			
			foreach (UIWidget widget in button.contentTintWidgets)
				widget.color = tint;
		}
		
		// set label themes
		if (button.contentLabels.Length > 0)
		{
			// If the chosen theme field is unset, labelTheme stays null and ApplyTheme is handed
			// null.
			GUILabelTheme labelTheme = null;
			if (state == GUIButton.State.Selected)
				labelTheme = selectedContentLabelTheme;
			else if (isFocused)
				labelTheme = normalFocusedContentLabelTheme;
			else if (isDisabled)
				labelTheme = normalDisabledContentLabelTheme;
			else
				labelTheme = normalContentLabelTheme;
			
			foreach (UILabel label in button.contentLabels)
				label.ApplyTheme(labelTheme);
		}
	}

	/// <summary>
	/// Calculates the amount to offset content based on the selected state of the button.
	/// </summary>
	/// <returns>
	/// The offset.
	/// </returns>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public Vector3 CalculatePressedContentOffset(UISprite sprite)
	{
		// Scales the offset with the sprite's size, e.g. a 256-high sprite against the 512 default
		// gives 256/512 * -15 = -7.5.
		return new Vector3(sprite.width / defaultSpriteSize.x * pressedContentOffset.x, 
						   sprite.height / defaultSpriteSize.y * pressedContentOffset.y);
	}
}
