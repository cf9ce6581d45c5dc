using UnityEngine;

/// <summary>
/// Shows and hides the game's title, the GUI piece named "Title". Nothing happens if there is no
/// such piece.
/// </summary>
public static class Title
{
	private const string PieceName = "Title";

	/// <summary>
	/// snap puts the title's transitions straight into their shown pose.
	/// </summary>
	public static void Show(bool snap)
	{
		GUIPiece piece = GUIPiece.Find(PieceName);
		if (piece)
		{
			piece.Show();
			if (snap)
			{
				foreach (GUITransition transition in piece.GetComponentsInChildren<GUITransition>(true))
				{
					if (transition.autoShow)
					{
						transition.SnapShow();
					}
				}
			}
		}
	}

	public static void Hide()
	{
		GUIPiece piece = GUIPiece.Find(PieceName);
		if (piece)
		{
			piece.Hide();
		}
	}
}
