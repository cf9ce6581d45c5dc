using UnityEngine;

public class GUIMaxCombo : MonoBehaviour {
	public UILabel comboMaxLabel;
	public Renderer[] comboFillRenderers;
	public Texture easyComboFillTexture;
	public Texture hardComboFillTexture;
	public GameObject hardComboAddonObject;

	public void Refresh() {
		int maxCombo = StuntManager.Instance.MaxCombo;
		comboMaxLabel.text = maxCombo.ToString();

		float fillRatio = StuntManager.Instance.MaxComboFillRatio;
		// Picks one renderer per fill step, e.g. ratio 0.5 with 5 renderers gives index 2; a ratio
		// of 1 gives the last one.
		int fillIndex = Mathf.FloorToInt(fillRatio * (comboFillRenderers.Length - 1));

		for (int i = 0; i < comboFillRenderers.Length; ++i) {
			comboFillRenderers[i].enabled = i == fillIndex;
		}

		Difficulty difficulty = RankManager.Instance.CurrentDifficulty;
		// Only the visible renderer gets the difficulty texture; calling .material gives it its
		// own material copy.
		comboFillRenderers[fillIndex].material.mainTexture = (difficulty == Difficulty.Easy) ? easyComboFillTexture : hardComboFillTexture;
		hardComboAddonObject.SetActive(difficulty == Difficulty.Hard);
	}

	private void OnEnable() {
		Refresh();
	}
}
