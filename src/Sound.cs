using UnityEngine;

/// <summary>
/// A sound asset: the clip that the SoundManager and the game's audio sources play.
/// </summary>
public class Sound : ScriptableObject
{
	public AudioClip clip;
}
