using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Reads the server status string. It is empty when the key is missing.
/// </summary>
public class OnlineTask_ServerStatus : OnlineTask {

    private string m_serverStatus;
    public string ServerStatus { get { return m_serverStatus; } }
    
    public OnlineTask_ServerStatus()
    {
    }

    public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.ServerStatus; } }
    public override string Url { get { return "/serverstatus"; } }
    
    protected override void DoHandleRequestSuccess()
    {
        try
        {
            Hashtable retHashtable = (Hashtable)ResultObj;
            m_serverStatus = HashtableUtils.GetString(retHashtable, "status", string.Empty);

            Finish();
        }
        catch (Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }
    
    /// <summary>
    /// Any error still finishes the task, so the caller sees a finished task with a null status and
    /// no abort.
    /// </summary>
    protected override void DoHandleRequestError()
    {
        // Ignore errors on server-status

        Finish();
    }
}
