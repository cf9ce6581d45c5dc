public class OnlineTask_UploadSaveGame : OnlineTask
{
    private string m_token;

    /// <summary>
    /// The token goes into the url. The server returns a new one on each successful upload.
    /// </summary>
    public OnlineTask_UploadSaveGame(string token)
    {
        m_token = token;
    }
    
    public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.UploadSaveGame; } }
    public override string Url { get { return "/savegame/store?token=" + m_token; } }
    
    public string Token { get { return m_token; } }

    /// <summary>
    /// Posts the raw compressed bytes instead of hashtable post data. A save game with no bytes
    /// aborts before any request.
    /// </summary>
    protected override void DoProcess()
    {
        byte[] bytes = SaveGameManager.CurrentSaveGame.CompressedBytes;

        if (bytes == null)
        {
            Abort(OnlineClient.Result.Aborted);
            return;
        }

        OnlineClient.Instance.Post(Url, bytes, OnRequestFinished);
    }

    protected override void DoHandleRequestSuccess()
    {
        if (ResponseHeaders == null)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
            return;
        }

        // Get the save token from the headers

        if (ResponseHeaders.ContainsKey("x-game-save-token") == false)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
            return;
        }

        // Replaces the token with the one from the response header, so the next upload uses it.
        m_token = ResponseHeaders["x-game-save-token"];
        Finish();
    }
}
