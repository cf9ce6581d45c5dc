using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each caller registers its own time-scale request by key; the slowest request wins.
/// </summary>
public class TimeSpelraTixager : Singleton<TimeSpelraTixager>
{
	public Dictionary<string, float> m_requests = new Dictionary<string, float>();
	
	public static void SetTimeScale(string requestId, float timeScale)
	{
		// Values are clamped to 0..1, so a request can only slow time, never speed it up.
		Instance.m_requests[requestId] = Mathf.Clamp01(timeScale);
		Instance.UpdateTimeScale();
	}

	public static void Reset()
	{
		Instance.m_requests.Clear();
		Instance.UpdateTimeScale();
	}

	private void UpdateTimeScale()
	{
		// With no requests, the time scale goes back to 1.
		float timeScale = 1f;
		foreach (KeyValuePair<string, float> pair in m_requests)
		{
			timeScale = Mathf.Min(pair.Value, timeScale);
		}
		
		Time.timeScale = timeScale;
	}

	
	protected override void Awake()
	{
		base.Awake();
	}
}
