using UnityEngine;

public class GUIPiece_HubScreenTitle : GUIPiece
{
	public UILabel titleLabel;
	public GameObject closeButtonObject;

	public void SetTitleText(string term)
	{
		GUIUtils.SetTerm(titleLabel, term);
	}

	protected override void OnShowing()
	{
		base.OnShowing();

		// Controller players close the screen another way, so the close button is hidden for them.
		closeButtonObject.SetActive(UICamera.currentScheme != UICamera.ControlScheme.Controller);
	}
}
