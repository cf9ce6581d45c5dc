using UnityEngine;

/// <summary>
/// Show / hide calls over a set of transitions; the timed ones return the longest duration.
/// </summary>
public static class GUITransitionUtils
{
	public static float ShowAll(GUITransition[] transitions)
	{
		float duration = 0f;
		foreach (GUITransition transition in transitions)
		{
			duration = Mathf.Max(duration, transition.Show());
		}
		return duration;
	}

	public static float HideAll(GUITransition[] transitions)
	{
		float duration = 0f;
		foreach (GUITransition transition in transitions)
		{
			duration = Mathf.Max(duration, transition.Hide());
		}
		return duration;
	}

	/// <summary>
	/// Shows only the transitions marked autoShow; the others wait for their owner to show them.
	/// </summary>
	public static float AutoShowAll(GUITransition[] transitions)
	{
		float duration = 0f;
		foreach (GUITransition transition in transitions)
		{
			if (transition.autoShow)
			{
				duration = Mathf.Max(duration, transition.Show());
			}
		}
		return duration;
	}

	public static void SnapHideAll(GUITransition[] transitions)
	{
		foreach (GUITransition transition in transitions)
		{
			transition.SnapHide();
		}
	}
}
