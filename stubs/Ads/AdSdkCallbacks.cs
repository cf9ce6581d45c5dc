// Part of the SDK stand-ins (the ad networks NativeX, ColorTV, AppLovin, MNectar, Unity Ads, and
// the push service): SDKs answer from their own thread on a later frame, so the stand-ins queue
// their callbacks and a hidden object runs them in the next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued SDK callbacks on the next frame.
/// </summary>
internal class AdSdkCallbacks : MonoBehaviour
{
	private const string DriverName = "AdSdkCallbacks";

	private static AdSdkCallbacks s_instance;
	private static readonly List<Action> s_queue = new List<Action>();

	internal static void Post(Action callback)
	{
		// Made again when missing from the scene, as after an engine reset.
		if (!s_instance || GameObject.Find(DriverName) != s_instance.gameObject)
		{
			s_queue.Clear();
			s_instance = new GameObject(DriverName).AddComponent<AdSdkCallbacks>();
			DontDestroyOnLoad(s_instance.gameObject);
		}
		s_queue.Add(callback);
	}

	private void Update()
	{
		Action[] callbacks = s_queue.ToArray();
		s_queue.Clear();
		foreach (Action callback in callbacks)
		{
			callback();
		}
	}
}
