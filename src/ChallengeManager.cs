/*
 * Scene singleton that totals stars, gathers unfinalised objectives and offers debug shortcuts
 * that force progress. Awake stores the last enabled instance in Instance. Star totals are only
 * valid after CountStars has run, and with both totals at zero HasAllStars is true. Every public
 * debug path ends in DebugRefresh, which reloads the rank, item and mission managers and returns
 * to the title load screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
    public static ChallengeManager Instance;
    public SpeechBag speechOnFirstToComplete;

    private int m_totalMaxStars;
    private int m_totalCurrentStars;

    /// <summary>
    /// The stored key is inverted: 1 means do not auto-show. PlayerPrefs.GetInt returns 0 for a
    /// missing key, so challenges auto-show by default.
    /// </summary>
    public bool AutoShowChallenges { get { return PlayerPrefs.GetInt("dont_auto_show_challenges") == 0; } set { PlayerPrefs.SetInt("dont_auto_show_challenges", value ? 0 : 1); } }
    public int TotalMaxStars { get { return m_totalMaxStars; } }
    public int TotalCurrentStars { get { return m_totalCurrentStars; } }
    public bool HasAllStars { get { return m_totalCurrentStars >= m_totalMaxStars; } }

    /// <summary>
    /// Adds to the running totals without clearing them, so only the public CountStars, which
    /// zeroes them first, should call it.
    /// </summary>
    private void CountStars(ItemSet itemSet)
    {
        foreach (Item item in itemSet.items)
        {
            m_totalMaxStars += item.MaxStars;
            m_totalCurrentStars += item.CurrentStars;
        }
    }

    public void CountStars()
    {
        m_totalMaxStars = 0;
        m_totalCurrentStars = 0;
        foreach (ItemSet set in ItemManager.Instance.itemSets)
            CountStars(set);
        // Only main missions count toward the totals. Event missions are left out here, though
        // GetAllUnfinalisedObjectives includes them.
        foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions)
        {
            m_totalMaxStars += mission.MaxStars;
            m_totalCurrentStars += mission.CurrentStars;
        }
    }

    /// <summary>
    /// Each source appends into one shared list, in the order item sets, main missions, event
    /// missions.
    /// </summary>
    public List<IObjective> GetAllUnfinalisedObjectives()
    {
        List<IObjective> allObjectives = new List<IObjective>();
        foreach (ItemSet set in ItemManager.Instance.itemSets)
        {
            foreach (Item item in set.items)
                item.GetAllUnfinalisedObjectives(allObjectives);
        }
        foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions)
        {
            mission.GetAllUnfinalisedObjectives(allObjectives);
        }
        foreach (Mission mission in Singleton<MissionManager>.Instance.eventMissions)
        {
            mission.GetAllUnfinalisedObjectives(allObjectives);
        }
        return allObjectives;
    }

    private void DebugCompleteChallenges(List<Challenge> challenges)
    {
        foreach (Challenge challenge in challenges)
        {
            // Complete runs before IsFinalised is set so its save happens first. Challenges that
            // are already complete are skipped and not finalised.
            if (!challenge.IsComplete)
            {
                challenge.Complete();
                challenge.IsFinalised = true;
            }
        }
    }

    private void DebugCompleteChallenges(ItemSet itemSet)
    {
        foreach (Item item in itemSet.items)
            DebugCompleteChallenges(item.challenges);
    }

    public void DebugCompleteMedals(Mission mission)
    {
        // int.MinValue marks that no incomplete medal has been found. For a mission where higher
        // scores are better, incomplete medals of 100 and 200 give 200, so one entry meets them
        // all.
        int bestScore = int.MinValue;
        foreach (MissionMedal medal in mission.medals)
        {
            if (!medal.IsComplete)
            {
                if (bestScore == int.MinValue || LeaderboardUtils.IsScoreBetter(mission.Sorting, bestScore, medal.score))
                    bestScore = medal.score;
            }
            // Every medal is finalised, including ones that were already complete.
            medal.IsFinalised = true;
        }
        // When every medal was already complete, no leaderboard entry is added.
        if (bestScore != int.MinValue)
        {
            // Add leaderboard entry
            SaveGameLeaderboardEntry entry = SaveGameManager.GenerateLeaderboardEntry(SaveGameManager.LocalPlayerAvatar.iconName, SaveGameManager.LocalPlayerName, bestScore, Difficulty.Easy, "debug");
            SaveGameManager.AddLeaderboardEntry(mission.MissionId, entry);
        }
    }

    private void DebugCompleteChallenges()
    {
        foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
            DebugCompleteChallenges(itemSet);
        foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions)
        {
            DebugCompleteChallenges(mission.challenges);
            DebugCompleteMedals(mission);
            // Starting mounts are finalised whether or not they are complete, unlike
            // FinaliseStartingMounts.
            foreach (MissionStartingMount mount in mission.startingMounts)
                mount.IsFinalised = true;
        }
        CountStars();
    }

    public void DebugCompleteAll()
    {
        // Complete all challenges
        DebugCompleteChallenges();

        // Refresh
        DebugRefresh();
    }

    public void DebugCompleteCurrentLevel(bool finalise)
    {
        List<Challenge> challengeList = Mission.Instance.GenerateChallengeList();
        // One challenge is completed for each missing star, whatever each one's rewardStars. With
        // starsToComplete 10 and 7 earned, three challenges are completed.
        int debugCompleteToLevelCount = Singleton<RankManager>.Instance.CurrentRankDescriptor.starsToComplete - Singleton<RankManager>.Instance.StarsForCurrentRank;
        while (debugCompleteToLevelCount-- > 0 && challengeList.Count > 0)
        {
            challengeList[0].Complete();
            if (finalise)
                challengeList[0].IsFinalised = true;
            challengeList.RemoveAt(0);
            // The list is rebuilt once it runs out, since completing challenges can change what
            // GenerateChallengeList returns. The loop stops if the rebuilt list is empty.
            if (challengeList.Count == 0)
                challengeList = Mission.Instance.GenerateChallengeList();
        }
        if (finalise)
            FinaliseStartingMounts();
        DebugRefresh();
    }

    public void DebugCompleteCurrentMission(bool finalise, bool bothDirections)
    {
        List<Challenge> challengeList = Mission.Instance.challenges;
        bool directionIsForward = Mission.Instance.MirrorMode;
        for (int i = 0; i < challengeList.Count; ++i)
        {
            // Check direction
            if (!bothDirections && challengeList[i].mirrorMode != directionIsForward)
                continue;

            // Complete
            if (!challengeList[i].IsComplete)
                challengeList[i].Complete();

            // Finalise
            if (finalise)
                challengeList[i].IsFinalised = true;
        }
        if (finalise)
            FinaliseStartingMounts();
        DebugRefresh();
    }

    public void DebugCompleteNextChallenge(bool finalise)
    {
        List<Challenge> challengeList = Mission.Instance.GenerateChallengeList();
        if (challengeList.Count > 0)
        {
            challengeList[0].Complete();
            if (finalise)
                challengeList[0].IsFinalised = true;
        }
        if (finalise)
            FinaliseStartingMounts();
        DebugRefresh();
    }

    /// <summary>
    /// Only mounts of the current mission that are complete but not yet finalised are changed.
    /// </summary>
    public void FinaliseStartingMounts()
    {
        foreach (MissionStartingMount mount in Mission.Instance.startingMounts)
        {
            if (mount.IsComplete && !mount.IsFinalised)
                mount.IsFinalised = true;
        }
    }

    public void DebugRefresh()
    {
        // The items are reloaded before their current costs are refreshed, and the screen change
        // comes last, after every manager has reloaded.
        Singleton<RankManager>.Instance.Load();
        ItemManager.Instance.Load(true);
        ItemManager.Instance.RefreshCurrentCosts();
        Singleton<MissionManager>.Instance.Load();
        GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
    }

    private void Awake()
    {
        Instance = this;
    }
}
