using UnityEngine;

/// <summary>
/// Follows a world-space target and opens a hub screen when tapped.
/// </summary>
public class GUIButton_WorldHubObject : GUIButton
{
	[Header("World hub object")]
	public GUIScreen screen;
	public string backgroundName = "profile";

	public Transform target;
	Vector3 m_initialTargetLocalScale;

	public override void DoClick()
	{
		var screenHub = GUIScreen.Get<GUIScreen_Hub>();

		// Ignores taps while the hub is still moving from the title to a screen.
		if(screenHub.IsOpen && screenHub.IsTransitioningFromTitleToScreen)
		{
			return;
		}

		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, backgroundName);
	}

	/// <summary>
	/// Runs in LateUpdate so it copies the target after its movement this frame.
	/// </summary>
	void LateUpdate()
	{
		if(target != null)
		{
			transform.position = target.position;
			transform.rotation = target.rotation;

			// Divides by the target's starting local scale; e.g. lossy 3 over initial 1.5 gives 2.
			// A zero component gives infinity.
			Vector3 scale = target.lossyScale;

			scale.x /= m_initialTargetLocalScale.x;
			scale.y /= m_initialTargetLocalScale.y;
			scale.z /= m_initialTargetLocalScale.z;
			transform.localScale = scale;
		}
	}

	protected override void Awake ()
	{
		base.Awake();

		if(target != null)
		{
			// Taken once in Awake; a target assigned later keeps a zero scale and breaks the
			// division.
			m_initialTargetLocalScale = target.localScale;
		}
	}
}
