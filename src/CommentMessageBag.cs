using System;

/// <summary>
/// A set of alternative lines for one occasion; Speak has the commentator say one of them at
/// random.
/// </summary>
[Serializable]
public class CommentMessageBag
{
	public CommentMessage[] messages;

	public void Speak()
	{
		if (messages == null || messages.Length == 0)
			return;

		CommentManager.Instance.ShowMessage(messages[UnityEngine.Random.Range(0, messages.Length)]);
	}
}
