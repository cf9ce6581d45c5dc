using UnityEngine;

/// <summary>
/// Waits a number of seconds of real time, so it ends while Time.timeScale is 0 (the game's name
/// for Unity's WaitForSecondsRealtime).
/// </summary>
public class WaitForRealtimeSeconds : WaitForSecondsRealtime
{
	public WaitForRealtimeSeconds(float seconds) : base(seconds)
	{
	}
}
