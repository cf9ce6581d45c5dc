using UnityEngine;

/// <summary>
/// Game log with the object the message is about.
/// </summary>
public static class Log
{
	public static void Error(Object context, string message)
	{
		Debug.LogError(message, context);
	}
}
