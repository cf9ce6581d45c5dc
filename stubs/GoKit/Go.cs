// Stand-in for GoKit (the tweening library): the tween manager. A hidden object, made on first
// use, advances the running tweens in the engine's Update and LateUpdate.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts, holds and advances tweens.
/// </summary>
public class Go : MonoBehaviour
{
	/// <summary>
	/// Update type of tweens whose config does not set one.
	/// </summary>
	public static GoUpdateType defaultUpdateType = GoUpdateType.Update;

	private const string DriverName = "GoKit";

	private static Go s_instance;
	private static readonly List<AbstractGoTween> s_tweens = new List<AbstractGoTween>();

	/// <summary>
	/// Makes a tween of the target and plays it.
	/// </summary>
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		// The driver is made again when missing from the scene, as after an engine reset; the
		// tweens of the old scene go with the old driver.
		if (!s_instance || GameObject.Find(DriverName) != s_instance.gameObject)
		{
			s_tweens.Clear();
			s_instance = new GameObject(DriverName).AddComponent<Go>();
			DontDestroyOnLoad(s_instance.gameObject);
		}
		if (!s_tweens.Contains(tween))
		{
			s_tweens.Add(tween);
		}
	}

	public static bool removeTween(AbstractGoTween tween)
	{
		return s_tweens.Remove(tween);
	}

	/// <summary>
	/// Destroys every tween, chains included, that animates the target.
	/// </summary>
	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractGoTween tween in s_tweens.ToArray())
		{
			if (tween.hasTarget(target))
			{
				tween.destroy();
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	// Frame loop

	private void Update()
	{
		step(GoUpdateType.Update, Time.deltaTime);
		step(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
	}

	private void LateUpdate()
	{
		step(GoUpdateType.LateUpdate, Time.deltaTime);
	}

	private static void step(GoUpdateType updateType, float deltaTime)
	{
		foreach (AbstractGoTween tween in s_tweens.ToArray())
		{
			if (tween.m_updateType != updateType || tween.m_state != AbstractGoTween.State.Running || !s_tweens.Contains(tween))
			{
				continue;
			}
			// A completion handler may have restarted the tween.
			if (tween.advance(deltaTime) >= 0f && tween.m_state == AbstractGoTween.State.Complete && tween.autoRemoveOnComplete)
			{
				s_tweens.Remove(tween);
			}
		}
	}
}
