using UnityEngine;

public class GUISelectedToggle : MonoBehaviour {
	public GameObject defaultObject;
	public GameObject selectedObject;

	/// <summary>
	/// NGUI calls this on selection changes; Awake sets the unselected state at the start.
	/// </summary>
	private void OnSelect(bool isSelected) {
		defaultObject.SetActive(!isSelected);
		selectedObject.SetActive(isSelected);
	}

	private void Awake() {
		OnSelect(false);
	}
}
