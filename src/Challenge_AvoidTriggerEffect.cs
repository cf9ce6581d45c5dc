/*
 * Distance challenge that calls ClearDistance when the player sets off an effect trigger of a
 * listed category. It subscribes to the static trigger event only while enabled.
 */
using UnityEngine;

public class Challenge_AvoidTriggerEffect : Challenge_Distance
{
    public string[] effectCategories;

    private void OnPlayerTriggerEffect(Player player, EffectTrigger effectTrigger)
    {
        for (int i = 0; i < effectCategories.Length; ++i)
        {
            if (effectTrigger.effectCategory == effectCategories[i])
            {
                ClearDistance();
                break;
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        EffectTrigger.OnPlayerTriggerEffect += OnPlayerTriggerEffect;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EffectTrigger.OnPlayerTriggerEffect -= OnPlayerTriggerEffect;
    }
}
