/*
 * Distance challenge that calls ClearDistance whenever the player picks up a collectable whose
 * category is listed. It listens to the static collect event only while enabled.
 */
using UnityEngine;

public class Challenge_AvoidCollect : Challenge_Distance
{
    public string[] collectableCategories;

    private void OnPlayerCollect(Player player, Collectable collectable)
    {
        for (int i = 0; i < collectableCategories.Length; ++i)
        {
            if (collectable.category == collectableCategories[i])
            {
                ClearDistance();
                break;
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Collectable.OnPlayerCollect += OnPlayerCollect;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Collectable.OnPlayerCollect -= OnPlayerCollect;
    }
}
