/*
 * While enabled, listens to Player.BypassedMount and burns the bypassed interaction's Actor when
 * both category filters pass. It then spawns the optional effect midway between the player and the
 * interaction, and raises the static BurnedOnBypass event with this component's burn source
 * category.
 */
using UnityEngine;

public class BurnOnBypass : MonoBehaviour
{
    public delegate void BypassedMountDelegate(Player player, InteractionTrigger interaction, string burnSourceCategory);

    public string[] playerCategories;
    public string[] interactionCategories;
    public GameObject effectPrefab;
    public string burnSourceCategory;

    public static BypassedMountDelegate BurnedOnBypass;

    private void OnPlayerBypassedMount(Player player, InteractionTrigger interaction)
    {
        if (interaction.Actor)
        {
            // An empty category array acts as no filter, so every player category passes.
            if (playerCategories.Length <= 0 || ListUtils.Contains(playerCategories, player.category))
            {
                if (interactionCategories.Length <= 0 || ListUtils.Contains(interactionCategories, interaction.category))
                {
                    interaction.Actor.Burn();

                    if (effectPrefab)
                    {
                        Pool.Spawn(effectPrefab, (player.transform.position + interaction.transform.position) / 2.0f, Quaternion.identity);
                    }

                    if (BurnedOnBypass != null)
                    {
                        BurnedOnBypass(player, interaction, burnSourceCategory);
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        Player.BypassedMount += OnPlayerBypassedMount;
    }

    private void OnDisable()
    {
        Player.BypassedMount -= OnPlayerBypassedMount;
    }
}
