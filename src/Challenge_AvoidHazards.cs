/*
 * Time challenge that adds frame time on every Update and calls ResetTime when the player hits a
 * hazard of a listed category. With requireDamageDone set, hits that dealt no damage are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class Challenge_AvoidHazards : Challenge_Time
{
    public bool requireDamageDone;
    public List<string> hazardCategories = new List<string>();

    private void OnHitHazard(Player player, Hazard hazard, Player.HitHazardInfo info)
    {
        if (requireDamageDone && !info.wasDamageDone)
            return;
        if (hazardCategories.Contains(hazard.category))
            ResetTime();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Player.HitHazard += OnHitHazard;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.HitHazard -= OnHitHazard;
    }

    protected override void Update()
    {
        base.Update();

        // Time
        Increment(Time.deltaTime);
    }
}
