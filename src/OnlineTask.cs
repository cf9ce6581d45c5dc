using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One request to the server, queued in OnlineManager and run one at a time by Priority. A task
/// starts (DoStart, by default Process at once), posts (DoProcess, by default GetPostData as JSON
/// to Url), then handles the answer (DoHandleRequestSuccess / DoHandleRequestError) and ends with
/// Finish or Abort, which raise Finished. LastResult is InProgress until then.
/// </summary>
public abstract class OnlineTask
{
	/// <summary>
	/// Raised when the task starts over from DoStart.
	/// </summary>
	public System.Action<OnlineTask> Restarted;
	/// <summary>
	/// Raised once when the task ends, successfully (LastResult OK) or not.
	/// </summary>
	public System.Action<OnlineTask> Finished;

	private OnlineClient.Result m_lastResult = OnlineClient.Result.InProgress;
	private bool m_isFinished;
	private object m_resultObj;
	private Dictionary<string, string> m_responseHeaders;

	public abstract OnlineTaskPriority Priority { get; }
	public abstract string Url { get; }

	public OnlineClient.Result LastResult { get { return m_lastResult; } }

	/// <summary>
	/// Headers of the last answer, with lower-case names.
	/// </summary>
	public Dictionary<string, string> ResponseHeaders { get { return m_responseHeaders; } }

	/// <summary>
	/// Body of the last answer: Hashtable or ArrayList for JSON, byte[] otherwise.
	/// </summary>
	protected object ResultObj { get { return m_resultObj; } }

	//--------------------------------------------------------------------------------
	// Flow
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Called by OnlineManager when the task's turn comes.
	/// </summary>
	public void Start()
	{
		m_lastResult = OnlineClient.Result.InProgress;
		DoStart();
	}

	protected void Process()
	{
		DoProcess();
	}

	protected void Finish()
	{
		End(OnlineClient.Result.OK);
	}

	public void Abort(OnlineClient.Result result)
	{
		End(result);
	}

	/// <summary>
	/// Starts the task over from DoStart, telling listeners through Restarted.
	/// </summary>
	protected void Restart()
	{
		m_lastResult = OnlineClient.Result.InProgress;

		if (Restarted != null)
			Restarted(this);

		DoStart();
	}

	/// <summary>
	/// Callback of OnlineClient.Post. Answers coming after the task ended are dropped.
	/// </summary>
	public void OnRequestFinished(OnlineClient.Result result, object resultObj, Dictionary<string, string> responseHeaders)
	{
		if (m_isFinished)
			return;

		m_lastResult = result;
		m_resultObj = resultObj;
		m_responseHeaders = responseHeaders;

		if (result == OnlineClient.Result.OK)
			DoHandleRequestSuccess();
		else
			DoHandleRequestError();
	}

	private void End(OnlineClient.Result result)
	{
		if (m_isFinished)
			return;

		m_isFinished = true;
		m_lastResult = result;

		if (Finished != null)
			Finished(this);
	}

	//--------------------------------------------------------------------------------
	// Overridables
	//--------------------------------------------------------------------------------

	/// <summary>
	/// Body of the request; null posts an empty object.
	/// </summary>
	protected virtual Hashtable GetPostData()
	{
		return null;
	}

	protected virtual void DoStart()
	{
		Process();
	}

	protected virtual void DoProcess()
	{
		OnlineClient.Instance.Post(Url, GetPostData(), OnRequestFinished);
	}

	protected virtual void DoHandleRequestSuccess()
	{
		Finish();
	}

	/// <summary>
	/// Reports the error to OnlineManager and aborts with it.
	/// </summary>
	protected virtual void DoHandleRequestError()
	{
		OnlineManager.Instance.HandleRequestError(this);
		Abort(m_lastResult);
	}

	public override string ToString()
	{
		return string.Format("{0} ({1}, {2})", GetType().Name, Priority, m_lastResult);
	}
}
