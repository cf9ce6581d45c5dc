using UnityEngine;

public class GUIButton_OpenURL : GUIButton
{
	public string url = "http://game-support.example/help";

	public override void DoClick()
	{
		Application.OpenURL(this.url);
	}

	/// <summary>
	/// Hidden on Android TV, where the link is not offered.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();

		if (PlatformUtils.IsAndroidTV())
		{
			gameObject.SetActive(false);
		}
	}
}
