using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The commentator: says queued lines one at a time on the commentator piece, each after its
/// delay and for its duration (in real time, so lines go on while the game is paused). It also
/// holds the comments of the loaded items and says one of them every so many runs.
/// </summary>
public class CommentManager : MonoBehaviour
{
	public static CommentManager Instance;

	[Header("Display")]
	public UILabel messageLabel;

	/// <summary>
	/// A queued line with the values filled into its term.
	/// </summary>
	private class QueuedMessage
	{
		public CommentMessage message;
		public object[] termArgs;
	}

	private List<QueuedMessage> m_queue = new List<QueuedMessage>();
	private QueuedMessage m_currentMessage;
	private float m_currentMessageTime;
	private bool m_isCurrentMessageShown;

	private List<Comment> m_comments = new List<Comment>();
	private int m_nextCommentIndex;
	private int m_runCount;

	//-------------------------------------------------------------------------
	// Messages
	//-------------------------------------------------------------------------

	/// <summary>
	/// Queues a line behind the ones already waiting.
	/// </summary>
	public void ShowMessage(CommentMessage message, params object[] termArgs)
	{
		m_queue.Add(new QueuedMessage { message = message, termArgs = termArgs });
	}

	/// <summary>
	/// Queues the lines in order. With interrupt, whatever is being said or waiting is dropped
	/// first.
	/// </summary>
	public void ShowMessages(CommentMessage[] messages, bool interrupt)
	{
		if (interrupt)
		{
			Hide();
		}
		foreach (CommentMessage message in messages)
		{
			ShowMessage(message);
		}
	}

	/// <summary>
	/// Takes a line back, whether it waits in the queue or is being said.
	/// </summary>
	public void CancelMessage(CommentMessage message)
	{
		m_queue.RemoveAll(q => q.message == message);
		if (m_currentMessage != null && m_currentMessage.message == message)
		{
			EndCurrentMessage();
		}
	}

	/// <summary>
	/// Stops the commentator and drops every waiting line.
	/// </summary>
	public void Hide()
	{
		m_queue.Clear();
		EndCurrentMessage();
	}

	private void EndCurrentMessage()
	{
		if (m_currentMessage != null && m_isCurrentMessageShown)
		{
			GUIPiece.Get<GUIPiece_Commentator>().Hide();
		}
		m_currentMessage = null;
		m_isCurrentMessageShown = false;
	}

	//-------------------------------------------------------------------------
	// Item comments
	//-------------------------------------------------------------------------

	/// <summary>
	/// Rebuilds the comment rotation from the items equipped now.
	/// </summary>
	public void SyncComments()
	{
		m_comments.Clear();
		m_nextCommentIndex = 0;
		foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
		{
			Item equippedItem = itemSet.EquippedItem;
			if (equippedItem && equippedItem.comments != null)
			{
				LoadComments(equippedItem.comments);
			}
		}
	}

	public void LoadComments(List<Comment> comments)
	{
		foreach (Comment comment in comments)
		{
			if (!m_comments.Contains(comment))
			{
				m_comments.Add(comment);
			}
		}
	}

	public void UnloadComments(List<Comment> comments)
	{
		m_comments.RemoveAll(c => comments.Contains(c));
		if (m_nextCommentIndex >= m_comments.Count)
		{
			m_nextCommentIndex = 0;
		}
	}

	/// <summary>
	/// Counts a run and says the next comment in the rotation that is due on this run.
	/// </summary>
	public void IncrementRuns()
	{
		m_runCount++;
		for (int i = 0; i < m_comments.Count; ++i)
		{
			Comment comment = m_comments[(m_nextCommentIndex + i) % m_comments.Count];
			if (comment.runInterval <= 1 || m_runCount % comment.runInterval == 0)
			{
				m_nextCommentIndex = (m_nextCommentIndex + i + 1) % m_comments.Count;
				ShowMessages(comment.messages, false);
				break;
			}
		}
	}

	//-------------------------------------------------------------------------
	// Unity
	//-------------------------------------------------------------------------

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		if (m_currentMessage == null)
		{
			if (m_queue.Count == 0)
			{
				return;
			}
			m_currentMessage = m_queue[0];
			m_queue.RemoveAt(0);
			m_currentMessageTime = 0.0f;
			m_isCurrentMessageShown = false;
		}

		m_currentMessageTime += Time.unscaledDeltaTime;
		if (!m_isCurrentMessageShown)
		{
			if (m_currentMessageTime >= m_currentMessage.message.delay)
			{
				GUIUtils.SetTerm(messageLabel, m_currentMessage.message.term, m_currentMessage.termArgs);
				GUIPiece.Get<GUIPiece_Commentator>().Show();
				m_isCurrentMessageShown = true;
			}
		}
		else if (m_currentMessageTime >= m_currentMessage.message.delay + m_currentMessage.message.duration)
		{
			// The commentator stays up when another line follows at once.
			if (m_queue.Count > 0 && m_queue[0].message.delay <= 0.0f)
			{
				m_currentMessage = null;
				m_isCurrentMessageShown = false;
			}
			else
			{
				EndCurrentMessage();
			}
		}
	}
}
