using UnityEngine;

/// <summary>
/// One score to beat; new instances start as an unbeaten medal target.
/// </summary>
public class TargetScore
{
    public TargetScore()
    {
        Source = TargetScoreSource.Medal;
        IsBeaten = false;
    }

    //
    // Properties
    //
    public TargetScoreSource Source { get; set; }
    public int Score { get; set; }
    public string DisplayName { get; set; }
    public string PlayerId { get; set; }
    public string IconName { get; set; }
    public bool IsBeaten { get; set; }
    public int RewardStars { get; set; }
    public Reward Reward { get; set; }
}
