using System;

/// <summary>
/// One line the commentator says: a localisation term, shown after a delay for a duration.
/// </summary>
[Serializable]
public class CommentMessage
{
	public string term;
	/// <summary>
	/// Seconds to wait, once the message is next in line, before showing it.
	/// </summary>
	public float delay;
	/// <summary>
	/// Seconds the message stays on screen.
	/// </summary>
	public float duration = 3.0f;
}
