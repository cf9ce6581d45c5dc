using System;
using System.Collections;
using UnityEngine;

// Updates profile on the server

public class OnlineTask_UpdateProfile : OnlineTask
{
	private OnlinePlayer m_updatedPlayer;
	public OnlinePlayer UpdatedPlayer { get { return m_updatedPlayer; } }

    public OnlineTask_UpdateProfile()
    {
    }

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.UpdateProfile; } }
	public override string Url { get { return "/profile/update"; } }

	/// <summary>
	/// Writes the current name, avatar, rank, stars, coins and medal counts into the shared player
	/// object before serialising it, so building the post data changes that object.
	/// </summary>
	protected override Hashtable GetPostData()
	{
		OnlinePlayer player = OnlineManager.Instance.Player;

		player.name = OnlineManager.Instance.PlayerName;
		player.avatar = OnlineManager.Instance.PlayerAvatar;

		player.rank = RankManager.Instance.CurrentRank;
        player.stars = ChallengeManager.Instance.TotalCurrentStars;
		player.coins = SaveGameManager.Coins;

		player.goldMedals = MissionManager.Instance.GetMedalCount("Medal_Gold");
        player.silverMedals = MissionManager.Instance.GetMedalCount("Medal_Silver");
        player.bronzeMedals = MissionManager.Instance.GetMedalCount("Medal_Bronze");

        Hashtable hashtable = player.ToHashtable();
        // Added outside ToHashtable so the device's local name travels with the profile but is
        // never stored on the player.
        hashtable["device_player_name"] = SaveGameManager.LocalPlayerName;

		return hashtable;
	}

	protected override void DoStart()
	{
		// Without a GameManager the task returns without processing, finishing or aborting.
		if (!GameManager.Instance)
			return;

		Process();
	}
    
    protected override void DoHandleRequestSuccess()
	{
        try
        {
            // Kept as a separate object, so the shared player object is left unchanged by the
            // response.
            m_updatedPlayer = new OnlinePlayer((Hashtable)ResultObj);
			Finish();
        }
        catch (Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
	}
}
