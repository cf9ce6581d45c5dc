using System;
using UnityEngine;

public class GUIButton_Toggle : GUIButton
{
	[Header("Deprecated")]
	public GameObject activeSprite;
	public GameObject inactiveSprite;

	public Action<GUIButton_Toggle, bool> Toggled;

	protected bool m_isToggled;

	public bool IsToggled
	{
		get
		{
			return m_isToggled;
		}

		// Setting this fires no Toggled event; only a click does.
		set
		{
			m_isToggled = value;
			UpdateToggleThemeState();
		}
	}

	/// <summary>
	/// Uses the theme's Toggle or Normal state when a theme exists; the sprites are needed only
	/// without one.
	/// </summary>
	protected virtual void UpdateToggleThemeState()
	{
		if(Theme != null)
		{
			Theme.ApplyToButton(this, m_isToggled ? State.Toggle : State.Normal, IsDisabled, IsFocused);
		}
		else
		{
			// Fallback if no theme is assigned.
			activeSprite.SetActive(m_isToggled);
			inactiveSprite.SetActive(!m_isToggled);
		}
	}

	public override void DoClick()
	{
		// State flips before the visuals update and before listeners get the new value.
		m_isToggled = !m_isToggled;
		UpdateToggleThemeState();

		if(Toggled != null)
		{
			Toggled(this, m_isToggled);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		UpdateToggleThemeState();
	}
}
