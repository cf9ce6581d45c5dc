/*
 * Describes a follower with a follow distance, leader prefab, camera offset and seats. It exposes
 * a lazily found "harness" node of its model.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
    public string followerCategory;
    public ModelRenderer model;
    public float followDistance = 2;
    public Player leaderPrefab;
    public GameObject detachedPrefab;
    public Vector3 cameraOffset;
    public AttachmentSeat[] seats;

    Transform m_harnessNode;

    public Transform HarnessNode
    {
        get
        {
            if (!m_harnessNode)
            {
                // Cached after the first successful lookup. A missing node stays null and is
                // searched for again on the next access.
                m_harnessNode = model.FindNode("harness", false);
            }

            return m_harnessNode;
        }
    }

    void OnDisable()
    {
        // Cleared so a re-enabled follower looks the node up again instead of holding a stale
        // transform.
        m_harnessNode = null;
    }
}
