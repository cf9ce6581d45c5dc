using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Asks the server which rank a score would reach on a leaderboard.
/// </summary>
public class OnlineTask_RankPrediction : OnlineTask
{
    private string m_leaderboardId;
    public string LeaderboardId { get { return m_leaderboardId; } }
    
    private int m_score;
    public int Score { get { return m_score; } }
    
    private float m_rank;
    public float Rank { get { return m_rank; } }

    /// <summary>
    /// Url depends on the leaderboard and score, so both are assigned before the cache for that
    /// exact url is cleared.
    /// </summary>
    public OnlineTask_RankPrediction(string leaderboardId, int score, bool clearCache)
    {
        m_leaderboardId = leaderboardId;
        m_score = score;

        if (clearCache)
            OnlineClient.Instance.ClearCacheUrl(Url, true);
    }

    public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.RankPrediction; } }
    public override string Url { get { return StringUtils.Concat("/scores/predictrank?lb_id=", m_leaderboardId, "&score=", m_score.ToString()); } }

    protected override void DoHandleRequestSuccess()
    {
        try
        {
            Hashtable hashtable = (Hashtable)ResultObj;
            // A missing "rank" reads as 0, so a 0 may mean no prediction came back.
            m_rank = HashtableUtils.GetFloat(hashtable, "rank", 0);

            Finish();
        }
        catch (Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }

    public override string ToString()
    {
        return base.ToString() + string.Format(" - {0}, {1}", m_leaderboardId, m_score);
    }
}
