using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class GUINameInputValidator : MonoBehaviour {
    /// <summary>
    /// Newlines are refused so a name stays on one line.
    /// </summary>
    private static char[] InvalidChars = {'\n'};
    
    private UIInput m_input;


    private void Start() {
        m_input = GetComponent<UIInput>();
        m_input.onValidate = OnInputValidate;
    }

	private char OnInputValidate(string text, int charIndex, char addedChar) {
		foreach (var invalidChar in InvalidChars) {
			if (addedChar == invalidChar) {
				// Returning '\0' makes UIInput drop the typed character.
				return '\0';
			}
		}
		return addedChar;
	}
}
