// Stand-in for NGUI (the UI toolkit): a text input field. While selected it takes the typed
// characters of UnityEngine.Input.inputString, each passed through onValidate; a change calls
// onChange, Return calls onSubmit.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editable text; selection goes through UICamera.selectedObject.
/// </summary>
public class UIInput : MonoBehaviour
{
	/// <summary>
	/// Returns the character to insert at charIndex of text, or '\0' to refuse it.
	/// </summary>
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public OnValidate onValidate;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] private string m_value = "";

	public string value
	{
		get { return m_value; }
		set { m_value = value ?? ""; }
	}

	public bool isSelected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value)
			{
				UICamera.selectedObject = gameObject;
			}
			else if (isSelected)
			{
				UICamera.selectedObject = null;
			}
		}
	}

	/// <summary>
	/// Backspace deletes, Return submits and ends the editing, anything else is validated and
	/// appended.
	/// </summary>
	private void Update()
	{
		if (!isSelected)
		{
			return;
		}
		foreach (char c in Input.inputString)
		{
			if (c == '\b')
			{
				if (m_value.Length > 0)
				{
					m_value = m_value.Substring(0, m_value.Length - 1);
					EventDelegate.Execute(onChange);
				}
			}
			else if (c == '\n' || c == '\r')
			{
				EventDelegate.Execute(onSubmit);
				isSelected = false;
				return;
			}
			else
			{
				char added = onValidate != null ? onValidate(m_value, m_value.Length, c) : c;
				if (added != '\0')
				{
					m_value += added;
					EventDelegate.Execute(onChange);
				}
			}
		}
	}
}
