/*
 * Awards points when an interaction trigger is passed, but only while enabled. The trigger's
 * category picks the first matching descriptor, whose score and description go to
 * Manager.AddScore. The source player is not consulted, and a trigger category without a
 * descriptor scores nothing.
 */
using System;
using UnityEngine;

public class Stunt_InteractionPass : Stunt
{
    [Serializable]
    public class InteractionDescriptor
    {
        public string category = "snowman";
        public string description = "Hit and run!";
        public int score = 100;
    }

    public InteractionDescriptor[] interactionDescriptors;

    private void OnInteractionPassed(InteractionTrigger trigger, Player sourcePlayer)
    {
        for (int i = 0; i < interactionDescriptors.Length; ++i)
        {
            if (trigger.category == interactionDescriptors[i].category)
            {
                InteractionDescriptor descriptor = interactionDescriptors[i];
                Manager.AddScore(descriptor.score, descriptor.description);
                break;
            }
        }
    }

    protected override void OnEnable()
    {
        InteractionTrigger.Passed += OnInteractionPassed;
    }

    protected override void OnDisable()
    {
        InteractionTrigger.Passed -= OnInteractionPassed;
    }
}
