using System;
using UnityEngine;

/// <summary>
/// Show / hide calls over a set of transitions; the timed ones return the longest duration.
/// </summary>
public static class GUITransitionUtils
{
	public static float ShowAll(GUITransition[] transitions)
	{
		return Longest(transitions, transition => transition.Show());
	}

	public static float HideAll(GUITransition[] transitions)
	{
		return Longest(transitions, transition => transition.Hide());
	}

	/// <summary>
	/// Shows only the transitions marked autoShow; the others wait for their owner to show them.
	/// </summary>
	public static float AutoShowAll(GUITransition[] transitions)
	{
		return Longest(transitions, transition => transition.autoShow ? transition.Show() : 0f);
	}

	public static void SnapHideAll(GUITransition[] transitions)
	{
		foreach (GUITransition transition in transitions)
		{
			transition.SnapHide();
		}
	}

	/// <summary>
	/// Makes the call on every transition and returns the longest duration it gave (0 for none).
	/// </summary>
	private static float Longest(GUITransition[] transitions, Func<GUITransition, float> call)
	{
		float duration = 0f;
		foreach (GUITransition transition in transitions)
		{
			duration = Mathf.Max(duration, call(transition));
		}
		return duration;
	}
}
