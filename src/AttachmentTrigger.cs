/*
 * Subclass of PlayerTrigger that holds an Attachment prefab reference.
 */
using UnityEngine;

public class AttachmentTrigger : PlayerTrigger
{
    public Attachment prefab;

    protected override void OnPlayerTrigger(Player player)
    {
    }
}
