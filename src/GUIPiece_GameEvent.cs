using UnityEngine;

public class GUIPiece_GameEvent : GUIPiece
{
	// Child controls.
	public UISprite iconSprite;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public GUITransition descriptionTransition;
	public float descriptionShowDuration = 5.0f;

	protected override void OnShowing()
	{
		base.OnShowing();
		
		iconSprite.spriteName = Mission.Instance.iconName;
		GUIUtils.SetTerm(nameLabel, Mission.Instance.displayName);
		descriptionLabel.text = Mission.Instance.Description;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// Start hiding the description after a while. Otherwise if a combo
		// is showing, immediately.
		if (TimeSinceShow > descriptionShowDuration || GUIPiece.Get<GUIPiece_GameScore>().comboTransition.IsShowing)
		{
			descriptionTransition.Hide();
		}
	}
}
