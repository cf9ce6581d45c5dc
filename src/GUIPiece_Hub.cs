using UnityEngine;

public class GUIPiece_Hub : GUIPiece
{
	/// <summary>
	/// Adds nothing to the base behaviour.
	/// </summary>
	protected override void OnShowing()
	{
		base.OnShowing();
	}
}
