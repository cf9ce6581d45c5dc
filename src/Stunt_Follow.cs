/*
 * Scores a player who becomes a leader with followers. The LeaderFollowed event only records the
 * player; LateUpdate checks it once after the frame's updates and then clears it. As a result,
 * several events in one frame score a single time, for the last player recorded. The first
 * descriptor whose category matches scores a matching makeup variant, which takes precedence, or
 * else an entry chosen by follower count; otherwise no score is given.
 */
using System;
using UnityEngine;

public class Stunt_Follow : Stunt
{
    [Serializable]
    public class MakeupDescriptor
    {
        public string variant = "rudolf";
        public string description = "Rudolf!";
        public int score = 2000;
    }

    [Serializable]
    public class FollowDescriptor
    {
        public string description = "Dasher!";
        public int score = 500;
    }

    [Serializable]
    public class LeaderDescriptor
    {
        public string category = "reindeer";
        public MakeupDescriptor[] makeupDescriptors;
        public FollowDescriptor[] followDescriptors;
    }

    public LeaderDescriptor[] leaderDescriptors;

    private Player m_newLeader;

    private void OnLeaderFollowed(Player player)
    {
        m_newLeader = player;
    }

    private void CheckLeader(Player player)
    {
        // find the leader descriptor for the current player
        for (int i = 0; i < leaderDescriptors.Length; ++i)
        {
            if (player.Category == leaderDescriptors[i].category && player.Followers.Count > 0)
            {
                LeaderDescriptor leaderDescriptor = leaderDescriptors[i];

                // search for a matching makeup variant
                if (leaderDescriptor.makeupDescriptors.Length > 0)
                {
                    // Makeup is read from the model's mesh object. Without a ModelMakeup
                    // component, the follower-count scoring below is used instead.
                    ModelMakeup makeup = player.model.Mesh.GetComponent<ModelMakeup>();
                    if (makeup)
                    {
                        for (int j = 0; j < leaderDescriptor.makeupDescriptors.Length; ++j)
                        {
                            MakeupDescriptor makeupDescriptor = leaderDescriptor.makeupDescriptors[j];

                            if (makeupDescriptor.variant == makeup.CurrentVariantName)
                            {
                                Manager.AddScore(makeupDescriptor.score, makeupDescriptor.description);
                                return;
                            }
                        }
                    }
                }

                // search for a matching amount of followers
                int followerCount = player.Followers.Count;
                // followDescriptors are indexed by follower count minus one. With three entries, 2
                // followers use entry 1, while 4 followers exceed the array and score nothing.
                if (followerCount <= leaderDescriptor.followDescriptors.Length)
                {
                    FollowDescriptor followDescriptor = leaderDescriptor.followDescriptors[followerCount - 1];
                    Manager.AddScore(followDescriptor.score, followDescriptor.description);
                }

                // Returning here means only the first leader descriptor with a matching category
                // and followers is ever evaluated.
                return;
            }
        }
    }

    protected override void OnEnable()
    {
        Player.LeaderFollowed += OnLeaderFollowed;
    }

    protected override void OnDisable()
    {
        // Clearing the pending leader stops a player recorded before disabling from being scored
        // after re-enabling.
        m_newLeader = null;
        Player.LeaderFollowed -= OnLeaderFollowed;
    }

    private void LateUpdate()
    {
        if (m_newLeader)
        {
            CheckLeader(m_newLeader);
            m_newLeader = null;
        }
    }
}
