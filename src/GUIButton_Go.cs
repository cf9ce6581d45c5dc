using UnityEngine;

public class GUIButton_Go : GUIButton
{
	/// <summary>
	/// Starts the current mission through the Mission singleton; the button holds no state of its
	/// own.
	/// </summary>
	public override void DoClick()
	{
		Mission.Instance.Begin();
	}
}
