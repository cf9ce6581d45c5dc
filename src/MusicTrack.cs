using UnityEngine;

/// <summary>
/// Asset naming a selectable mission music track and the bundles holding its audio.
/// </summary>
public class MusicTrack : ScriptableObject
{
	public Bundle[] bundles;
}
