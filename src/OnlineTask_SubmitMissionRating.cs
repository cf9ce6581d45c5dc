using System.Collections;
using UnityEngine;

// Submits mission rating to the server.

public class OnlineTask_SubmitMissionRating : OnlineTask
{
    /// <summary>
    /// Rating is settable, so it can be changed before the post data is built.
    /// </summary>
    public string MissionId { get; private set; }
    public int Rating { get; set; }

    public OnlineTask_SubmitMissionRating(string missionId, int rating)
    {
        MissionId = missionId;
        Rating = rating;
    }

    public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.SubmitRating; } }
    public override string Url { get { return "/ratings/submit"; } }

    protected override Hashtable GetPostData()
    {
        Hashtable postData = new Hashtable();
        // The mission id is sent under the "category" key.
        postData["category"] = MissionId;
        postData["rating"] = Rating;

        return postData;
    }

    protected override void DoHandleRequestSuccess()
    {
        // Recorded only on success. No response parsing happens, so the result body is ignored.
        SaveGameManager.SetMissionRatingSubmitted(MissionId, Rating);

        Finish();
    }
    
    public override string ToString()
    {
        return base.ToString() + string.Format(" - {0}, {1}", MissionId, Rating);
    }
}
