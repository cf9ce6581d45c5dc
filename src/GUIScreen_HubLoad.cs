using UnityEngine;

/// <summary>
/// Launch screen which is displayed during Hub Load.
/// </summary>
public class GUIScreen_HubLoad : GUIScreen
{
	#region Public: Methods
	#endregion

	#region GUIScreen Overrides
	/// <summary>
	/// Called when it is time to update the target of the camera (if this instance controls the camera).
	/// </summary>
	/// <param name="deltaTime">
	/// Amount of game time that has passed since the last frame.
	/// </param>
	/// <param name="elapsedTime">
	/// Amount of real time that has passed since the last frame.
	/// </param>
	/// <param name="initialTarget">
	/// Initial target settings of the camera.
	/// </param>
	/// <param name="currentTarget">
	/// Current (changed) settings of the camera to apply.
	/// </param>
	/// <returns>Whether this screen changed the camera target settings.</returns>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		// Get target settings
		currentTarget.pos = Mission.Instance.StartPos;
		// The hub's camera settings are applied straight away, not eased, so the hub opens with
		// the camera already in place.
		currentTarget.ApplySettings(GUIScreen.Get<GUIScreen_Hub>().cameraTargetSettings);
		return true;
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	public override void OnUpdate()
	{
		// Pass off to base
		base.OnUpdate();

		// Check if the level is ready
		if(!IsTransitioning && Location.Instance)
		{
			// Go to the hub screen
			GUIScreenManager.SetScreens(GUIScreen.Get<GUIScreen_Hub>(), GUIScreen.Get<GUIScreen_Title>());
			// Location.Instance being set marks the level as loaded; this check also waits for any
			// transition to finish. The hub and title screens replace this screen before the fade
			// in.
			ScreenTransitionManager.Instance.FadeIn();
		}
	}
	#endregion
}
