/*
 * Marks a model as something that mounts onto attach nodes, with a category and a priority. It
 * spawns a detached prefab, an optional effect and a "detach" model event when asked. It also
 * forwards voice-over events to the VO source of the model's mesh. When chatter is enabled,
 * OnEnable seeds a random countdown, and Update fires an AttachmentChatter event each time that
 * countdown expires, then reseeds it.
 */
using System;
using UnityEngine;

[Serializable]
public class AttachmentSeat
{
    public string name;
    public AttachNode[] nodes;
}

public class Attachment : MonoBehaviour
{
    public string attachmentCategory;
    [Tooltip("Higher priority attachments will be mounted first, and will force lower priority ones to detach from the node")]
    public int priority;
    public ModelRenderer model;
    public GameObject[] equipmentNodes;
    public GameObject scarfNode;
    /// <summary>
    /// Negative by default.
    /// </summary>
    public float autoDetachDelay = -1;
    public GameObject detachedPrefab;
    public GameObject detachEffectPrefab;
    public ModelMesh.ModelEvent detachModelEvent = new ModelMesh.ModelEvent { name = "detach" };
    public bool isPlayer;
    public InteractionTrigger interactionTrigger;

    [Serializable]
    public class AttachmentVOSettings
    {
        public bool enableChatterVO;
        public float minTimeBetweenChatterVO = 10;
        public float maxTimeBetweenChatterVO = 20;
    }

    public AttachmentVOSettings voSettings;

    /// <summary>
    /// Null unless both the model and its mesh are present, so callers must check the result before
    /// using it.
    /// </summary>
    public VOSource VO
    {
        get
        {
            return (model && model.Mesh) ? model.Mesh.VO : null;
        }
    }

    /// <summary>
    /// The transform parameter hides the component's own transform, so spawns happen at the pose
    /// the caller supplies. The detached prefab is spawned even when spawnEffect is false.
    /// </summary>
    public void SpawnDetachedPrefab(Transform transform, bool spawnEffect)
    {
        if (detachedPrefab)
        {
            Pool.Spawn(detachedPrefab, transform.position, transform.rotation);
        }

        if (spawnEffect)
        {
            if (detachEffectPrefab)
            {
                Pool.Spawn(detachEffectPrefab, transform.position, transform.rotation);
            }

            if (model)
            {
                // Wrapped in a one-element array because SendEvents takes a batch of events.
                model.SendEvents(new ModelMesh.ModelEvent[] { detachModelEvent });
            }
        }
    }

    public void SendVOEvent(VOEvent ev, VOSource target = null)
    {
        VOSource vo = VO;

        if (vo)
        {
            vo.HandleVOEvent(ev, target);
        }
        else if (model)
        {
        }
    }

    /// <summary>
    /// Seconds left until the next chatter event. It is only seeded and counted down while
    /// enableChatterVO is set.
    /// </summary>
    float m_chatterVOTimer;

    void OnEnable()
    {
        if (voSettings.enableChatterVO)
        {
            // Random.Range with float arguments returns a value within the inclusive min and max
            // range, for example 10 to 20 seconds with the defaults.
            m_chatterVOTimer = UnityEngine.Random.Range(voSettings.minTimeBetweenChatterVO, voSettings.maxTimeBetweenChatterVO);
        }
    }

    void Update()
    {
        if (voSettings.enableChatterVO)
        {
            m_chatterVOTimer -= UnityEngine.Time.deltaTime;

            // Reseeding after each event gives a fresh random gap every time instead of a fixed
            // interval.
            if (m_chatterVOTimer <= 0)
            {
                SendVOEvent(VOEvent.AttachmentChatter);
                m_chatterVOTimer = UnityEngine.Random.Range(voSettings.minTimeBetweenChatterVO, voSettings.maxTimeBetweenChatterVO);
            }
        }
    }
}
