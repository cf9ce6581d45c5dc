using System;
using System.Collections;
using UnityEngine;

// Submits high score to the server, which the server will upload to the leaderboard

public class OnlineTask_SubmitHighScore : OnlineTask
{
	public string MissionId { get; private set; }
	/// <summary>
	/// Score and Difficulty are settable, so they can be changed before GetPostData runs.
	/// </summary>
	public int Score { get; set; }
	public Difficulty Difficulty { get; set; }
	public string ExtraData { get; private set; }

    public OnlineTask_SubmitHighScore(string missionId, int score, Difficulty difficulty, string extraData)
    {
        MissionId = missionId;
        Score = score;
        Difficulty = difficulty;
		ExtraData = extraData;
    }

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.SubmitHighScore; } }
	public override string Url { get { return "/scores/submit"; } }

	protected override Hashtable GetPostData ()
	{
		Hashtable postData = new Hashtable();
		postData["lb_id"] = MissionId;
		postData["score"] = Score;
		// Sent as the enum's integer value, so reordering Difficulty changes what the server
		// receives.
		postData["difficulty"] = (int)Difficulty;
		postData["extradata"] = ExtraData;

		return postData;
	}
	/// <summary>
	/// When an update is required for scores, the task aborts before any request is sent.
	/// </summary>
	protected override void DoStart()
	{
		if (OnlineManager.IsGameUpdateRequiredForScores)
		{
			// Abort if we should not be procesing scores
			Abort(OnlineClient.Result.GameUpdateRequiredForScores);
		}
		else
		{
			// Process immediately
			Process();
		}
	}
	protected override void DoHandleRequestSuccess ()
	{
		try
		{
			if (LeaderboardManager.Instance)
			{
				// Refresh the leaderboard group
				LeaderboardGroup group = LeaderboardManager.Instance.GetLeaderboardGroup(MissionId);

				if (group != null)
				{
					// The cache is cleared before reloading so the fresh load shows the new score.
					// The load is not awaited.
					group.ClearCachedData();

					// Load the leaderboard again to get the updated score, but dont wait for the response (this will also cache the global leaderboard)
					group.LoadLeaderboard(LeaderboardScope.Global);
				}
				else
				{
					// Not an error case, we just don't have a leaderboard for this mission

					Hashtable retHashtable = (Hashtable)ResultObj;
					// The value read here is never used, though the cast still aborts on a
					// malformed response.
					string lbId = HashtableUtils.GetString(retHashtable, "lb_id", string.Empty);
				}
			}

			// Marked as submitted only after a success, so failures stay eligible to be submitted
			// again.
			SaveGameManager.SetHighScoreSubmitted(MissionId, Score);

			Finish();
		}
		catch (Exception)
		{
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	protected override void DoHandleRequestError ()
	{
		// If the error was leaderboard closed, then set as submitted to stop us from trying again

		if (LastResult == OnlineClient.Result.LeaderboardClosed)
		{
			// A closed leaderboard will never accept the score, so it counts as submitted to stop
			// resubmission.
			SaveGameManager.SetHighScoreSubmitted(MissionId, Score);
			Finish();
		}
		else if (LastResult == OnlineClient.Result.LeaderboardNotFound)
		{
			// Finishes without marking the score as submitted.
			Finish();
		}
		else
		{
			base.DoHandleRequestError();
		}
	}

    public override string ToString()
    {
		return base.ToString() + string.Format(" - {0}, {1}, {2}", MissionId, Score, Difficulty);
    }
}
