/*
 * Count challenge that adds one for each burn of a player in the listed categories (an empty list
 * accepts any). Landing records the time, and a matching burn clears that record. With chain set,
 * staying on the ground breakChainOnGroundTime past landing resets the count: a landing at 3.0
 * with 0.5 resets it from 3.5.
 */
using System.Collections.Generic;
using UnityEngine;

public class Challenge_Burn : Challenge_Count
{
    [System.Serializable]
    public class BurnRequirements
    {
        public List<string> playerCategories = new List<string>();
        public bool chain;
        public float breakChainOnGroundTime = 0.5f;
    }

    public BurnRequirements burnRequirements;

    private bool m_hasRecentlyLanded;
    private float m_landedTime;

    private void OnLanded(Player player)
    {
        m_hasRecentlyLanded = true;
        m_landedTime = Time.time;
    }

    protected void OnBurned(Player player)
    {
        if (burnRequirements.playerCategories.Count <= 0 || burnRequirements.playerCategories.Contains(player.Category))
        {
            m_hasRecentlyLanded = false;
            m_landedTime = 0.0f;
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_hasRecentlyLanded = false;
        m_landedTime = 0.0f;
        Player.Burned += OnBurned;
        Player.Landed += OnLanded;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.Burned -= OnBurned;
        Player.Landed -= OnLanded;
    }

    protected void FixedUpdate()
    {
        if (!IsComplete)
        {
            // The landed flag is not cleared by the reset, so the count is reset on every fixed
            // step until the next matching burn.
            if (m_hasRecentlyLanded)
            {
                if (burnRequirements.chain)
                {
                    if (Time.time >= m_landedTime + burnRequirements.breakChainOnGroundTime)
                    {
                        ResetCount();
                    }
                }
            }
        }
    }
}
