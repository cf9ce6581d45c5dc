/*
 * Awards points when a snowball player breaks on collision, but only while the component is
 * enabled. The player's category is looked up in the descriptor array set in the inspector. The
 * first match adds its score and description through Manager, and a category with no descriptor
 * scores nothing.
 */
using System;
using UnityEngine;

public class Stunt_BreakSnowball : Stunt
{
    [Serializable]
    public class SnowballDescriptor
    {
        public string category = "snowball";
        public string description = "Strike!";
        public int score = 1000;
    }

    public SnowballDescriptor[] snowballDescriptors;

    private void OnBreakOnCollision(Player_Snowball player)
    {
        for (int i = 0; i < snowballDescriptors.Length; ++i)
        {
            if (player.Category == snowballDescriptors[i].category)
            {
                SnowballDescriptor descriptor = snowballDescriptors[i];
                Manager.AddScore(descriptor.score, descriptor.description);
                break;
            }
        }
    }

    protected override void OnEnable()
    {
        Player_Snowball.BreakOnCollision += OnBreakOnCollision;
    }

    protected override void OnDisable()
    {
        Player_Snowball.BreakOnCollision -= OnBreakOnCollision;
    }
}
