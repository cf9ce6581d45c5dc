using UnityEngine;

/// <summary>
/// The trick-shot photo view: the game holds still while the player turns the camera around the
/// player by dragging and zooms by pinching.
/// </summary>
public class GUIScreen_GamePhoto : GUIScreen
{
	public GUITouchInteraction touchInteraction;

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		currentTarget.Copy(initialTarget);
		currentTarget.rotation += new Vector3(touchInteraction.DragY, touchInteraction.DragX, 0f);
		currentTarget.zoom *= touchInteraction.zoom;
		return true;
	}

	public override bool UseCameraShake()
	{
		return false;
	}

	public override void OnOpening()
	{
		base.OnOpening();

		touchInteraction.Reset();
	}
}
