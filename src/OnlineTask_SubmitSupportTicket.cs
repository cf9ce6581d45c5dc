using System.Collections;
using UnityEngine;

// Submits a support ticket to the server. Use when submitting a support request while not logged in

public class OnlineTask_SubmitSupportTicket : OnlineTask
{
	/// <summary>
	/// All three fields are posted as given, and null values are not checked.
	/// </summary>
	private string m_ticketId;
	private string m_category;
	private string m_body;

    public OnlineTask_SubmitSupportTicket(string ticketId, string category, string body)
    {
		m_ticketId = ticketId;
		m_category = category;
		m_body = body;
    }

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.SubmitSupportTicket; } }
	public override string Url { get { return "/support/submit"; } }

	protected override Hashtable GetPostData ()
	{
		Hashtable postData = new Hashtable();
		postData["ticket_id"] = m_ticketId;
		postData["category"] = m_category;
		postData["body"] = m_body;

		return postData;
	}
	/// <summary>
	/// The ticket body appears in the task's string form.
	/// </summary>
	public override string ToString()
	{		
		return base.ToString() + " - " + m_ticketId + ", " + m_category + ", " + m_body;
	}
}
