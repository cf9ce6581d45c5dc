using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one world-space label per powerup, each following its object, and drops labels once they
/// finish hiding.
/// </summary>
public class GUIPiece_GameNetPowerupLabels : GUIPiece
{
    public GUIWorldSpaceLabel labelPrefab;
    public List<GUIWorldSpaceLabel> m_labels = new List<GUIWorldSpaceLabel>();

    public GUIWorldSpaceLabel AddLabel(string costumeIconName, string text, string powerupIconName, GameObject followObject, Vector3 followPosOffset)
    {
        // Labels are parented under this piece; the scale is reset to one so the parent's scale is
        // not applied twice.
        GUIWorldSpaceLabel label = TransformUtils.Instantiate(labelPrefab, transform, true, false);
        label.transform.localScale = Vector3.one;
        label.CostumeIconName = costumeIconName;
        label.Text = text;
        label.IconName = powerupIconName;
        label.Follower.Target = followObject;
        label.Follower.Offset = followPosOffset;
        label.ShowLabel();
        m_labels.Add(label);
        return label;
    }

    public void Reset()
    {
        // Entries already destroyed elsewhere test false through Unity's object check and are
        // skipped.
        m_labels.ForEach(delegate(GUIWorldSpaceLabel label)
        {
            if (label)
            {
                GameObject.Destroy(label.gameObject);
            }
        });

        m_labels.Clear();
    }


    protected override void OnShowing()
    {
        base.OnShowing();
    }

    protected override void OnHiding()
    {
        base.OnHiding();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // A label that has finished hiding destroys its own GameObject; the list entry is removed
        // below once Unity reports it gone.
        m_labels.ForEach(delegate(GUIWorldSpaceLabel label)
        {
            if (label)
            {
                if (label.IsHidden)
                {
                    GameObject.Destroy(label.gameObject);
                }
            }
        });

        // Removes entries whose component or GameObject is destroyed, including ones destroyed
        // earlier this frame.
        m_labels.RemoveAll(delegate(GUIWorldSpaceLabel label)
        {
            return !label || !label.gameObject;
        });
    }
}
