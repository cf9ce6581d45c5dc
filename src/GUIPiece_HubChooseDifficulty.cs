using UnityEngine;

public class GUIPiece_HubChooseDifficulty : GUIPiece
{
	public GUIButton easyButton;
	public Sound easySound;
	public GUIButton hardButton;
	public Sound hardSound;

	public UILabel comboMaxLabel;
	public Renderer[] comboFillRenderers;
	public Texture easyComboFillTexture;
	public Texture hardComboFillTexture;
	public GameObject hardComboAddonObject;

	public Transform comboPunchPivot;
	public int minCombo = 2;
	public float comboPunchDuration = 0.35f;
	public float comboPunchScale = 1.2f;

	protected override void OnShowing()
	{
		base.OnShowing();
		UpdateDifficulty();

		// Set up controller UI selection
		var currentDifficulty = Singleton<RankManager>.Instance.CurrentDifficulty;
		// Gives controller navigation a starting button matching the saved difficulty.
		UICamera.selectedObject = (currentDifficulty == Difficulty.Easy) ? easyButton.gameObject : hardButton.gameObject;
	}

	protected override void Awake()
	{
		base.Awake();

		easyButton.Clicked += OnButtonClicked;
		hardButton.Clicked += OnButtonClicked;
	}

	void OnButtonClicked(GUIButton button)
	{
		var difficulty = (button == easyButton) ? Difficulty.Easy : Difficulty.Hard;
		Singleton<RankManager>.Instance.CurrentDifficulty = difficulty;

		UpdateDifficulty();

		SoundManager.Instance.PlaySound((difficulty == Difficulty.Easy) ? easySound : hardSound, SoundGroup.UI);

		// Do fancy combo animation
		comboPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(comboPunchPivot);
		// Scale is reset and old tweens killed first so rapid clicks don't compound the punch.
		Go.to(comboPunchPivot, comboPunchDuration, new GoTweenConfig().scale(comboPunchScale, false).setEaseType(GoEaseType.Punch));
	}

	/// <summary>
	/// Refreshes button selection, combo label, fill bar and hard-mode addon from the current
	/// managers.
	/// </summary>
	void UpdateDifficulty()
	{
		var difficulty = Singleton<RankManager>.Instance.CurrentDifficulty;

		easyButton.IsSelected = (difficulty == Difficulty.Easy);
		hardButton.IsSelected = (difficulty == Difficulty.Hard);

		// Max combo
		var maxCombo = Singleton<StuntManager>.Instance.MaxCombo;
		comboMaxLabel.text = maxCombo.ToString();

		// Combo fill bar
		var comboFillRatio = Singleton<StuntManager>.Instance.MaxComboFillRatio;
		// With N renderers there are N-1 ranges; a ratio of 1 maps to the last renderer. Example:
		// 5 renderers, ratio 0.6 gives index floor(2.4) = 2.
		var comboFillRangeCount = comboFillRenderers.Length - 1;

		// A ratio outside 0..1 would produce an index out of range below.
		int comboFillRangeIndex = Mathf.FloorToInt(comboFillRatio * comboFillRangeCount);
		for (int i = 0; i < comboFillRenderers.Length; i++) {
			comboFillRenderers[i].enabled = (i == comboFillRangeIndex);
		}

		comboFillRenderers[comboFillRangeIndex].material.mainTexture = (difficulty == Difficulty.Easy) ? easyComboFillTexture : hardComboFillTexture;

		// Hard combo addon
		hardComboAddonObject.SetActive(difficulty == Difficulty.Hard);
	}
}
