using System;

/// <summary>
/// Lines an item (or mission) brings to the commentator's rotation. While the item is loaded
/// the comment is said between runs, every runInterval runs.
/// </summary>
[Serializable]
public class Comment
{
	public int runInterval = 1;
	public CommentMessage[] messages;
}
