using UnityEngine;

public class GUIDifficultyWidget : MonoBehaviour
{
	public UISprite sprite;
	public UILabel label;

	public string easySpriteName = "gui_icon_bw_easy";
	public string hardSpriteName = "gui_icon_bw_hard";

	public string easyDifficultyTerm = "DIFFICULTY_EASY";
	public string hardDifficultyTerm = "DIFFICULTY_HARD";

	/// <summary>
	/// Any difficulty other than Easy shows the hard term and sprite.
	/// </summary>
	public void Refresh()
	{
		RankManager rankManager = RankManager.Instance;
		Difficulty currentDifficulty = rankManager.CurrentDifficulty;
		GUIUtils.SetTerm(label, currentDifficulty == Difficulty.Easy ? easyDifficultyTerm : hardDifficultyTerm);
		sprite.spriteName = currentDifficulty == Difficulty.Easy ? easySpriteName : hardSpriteName;
	}
}
