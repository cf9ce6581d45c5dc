using System;

/// <summary>
/// A set of alternative lines the player's character may say; Speak has one of them said at
/// random, with a number filled into the line (a count, a place...). CancelSpeak takes back the
/// line if it has not been said yet.
/// </summary>
[Serializable]
public class SpeechBag
{
	public CommentMessage[] messages;

	private CommentMessage m_pendingMessage;

	public void Speak(int parameter)
	{
		if (messages == null || messages.Length == 0)
			return;

		CancelSpeak();
		m_pendingMessage = messages[UnityEngine.Random.Range(0, messages.Length)];
		CommentManager.Instance.ShowMessage(m_pendingMessage, parameter);
	}

	public void CancelSpeak()
	{
		if (m_pendingMessage != null)
		{
			CommentManager.Instance.CancelMessage(m_pendingMessage);
			m_pendingMessage = null;
		}
	}
}
