/*
 * Time challenge that adds frame time while the player has desiredCategory and resets otherwise,
 * including when no player exists.
 */
using UnityEngine;

public class Challenge_AvoidMounts : Challenge_Time
{
    public string desiredCategory = "skier";

    protected override void Update()
    {
        base.Update();
        if (Player.Instance && Player.Instance.Category == desiredCategory)
        {
            // Time
            Increment(Time.deltaTime);
        }
        else
        {
            ResetTime();
        }
    }
}
