using UnityEngine;

/// <summary>
/// Posts a prebuilt url as is, with no post data of its own.
/// </summary>
public class OnlineTask_SubmitCountlyRequest : OnlineTask
{
    private string m_url;

    public OnlineTask_SubmitCountlyRequest(string url)
    {
        m_url = url;
    }

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.SubmitCountlyRequest; } }
	public override string Url { get { return m_url; } }

    /// <summary>
    /// The error is reported once and the task finishes, so a failed request is not retried.
    /// </summary>
    protected override void DoHandleRequestError ()
	{
		OnlineManager.Instance.HandleRequestError(this);

		// Finish to stop from trying again
		Finish();
	}
    
    public override string ToString()
    {
        return base.ToString() + string.Format(" - {0}", Url);
    }

}
