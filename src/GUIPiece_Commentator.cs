using UnityEngine;

/// <summary>
/// The commentator who says CommentManager's lines. Each time it shows it moves to the current
/// screen's commentator position, mirrored when the screen allows it and the camera is flipped.
/// </summary>
public class GUIPiece_Commentator : GUIPiece
{
	public Transform root;

	protected override void OnShowing()
	{
		base.OnShowing();

		GUIScreen screen = GUIScreenManager.CurrentScreen;
		if (screen && screen.CurrentCommentatorPosition)
		{
			root.position = screen.CurrentCommentatorPosition.position;
		}

		bool flip = screen && screen.AllowFlipCommentatorHorizontal && MainCamera.Instance.FlipHorizontal;
		Vector3 scale = root.localScale;
		scale.x = Mathf.Abs(scale.x) * (flip ? -1f : 1f);
		root.localScale = scale;
	}
}
