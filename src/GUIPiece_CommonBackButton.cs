using UnityEngine;

/// <summary>
/// Hides its on-screen back button when the current control scheme is a controller.
/// </summary>
public class GUIPiece_CommonBackButton : GUIPiece
{
	#region UI Variables (Inspector)

	public GUIButton button;

	#endregion

	#region GUIPiece

	protected override void OnShowing()
	{
		base.OnShowing();

		// disable the onscreen button for controllers (which have a dedicated back button)
		button.gameObject.SetActive(
			UICamera.currentScheme != UICamera.ControlScheme.Controller
		);
	}
	#endregion
}
