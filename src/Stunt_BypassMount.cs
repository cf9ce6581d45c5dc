/*
 * Awards points when the player bypasses a mount, but only while enabled. The interaction's
 * category, not the player's, selects the descriptor. The first matching entry sends its score and
 * description to Manager.AddScore with the default combo increase, and unmatched categories score
 * nothing.
 */
using System;
using UnityEngine;

public class Stunt_BypassMount : Stunt
{
    [Serializable]
    public class MountDescriptor
    {
        public string category = "yeti";
        public string description = "Yeti dodger!";
        public int score = 100;
    }

    public MountDescriptor[] mountDescriptors;

    private void OnPlayerBypassedMount(Player player, InteractionTrigger interaction)
    {
        for (int i = 0; i < mountDescriptors.Length; ++i)
        {
            if (interaction.category == mountDescriptors[i].category)
            {
                MountDescriptor descriptor = mountDescriptors[i];
                Manager.AddScore(descriptor.score, descriptor.description);
                break;
            }
        }
    }

    protected override void OnEnable()
    {
        Player.BypassedMount += OnPlayerBypassedMount;
    }

    protected override void OnDisable()
    {
        Player.BypassedMount -= OnPlayerBypassedMount;
    }
}
