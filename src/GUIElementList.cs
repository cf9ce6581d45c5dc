using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled row or column of elements, placed by alignment, with an optional sized NGUI widget.
/// </summary>
public class GUIElementList : MonoBehaviour
{
    public enum Alignment
    {
        Custom,
        Left,
        Right,
        Top,
        Bottom,
        CentreHorizontal,
        CentreVertical
    }

    public GUIElement_Base elementPrefab;
    public Alignment alignment = Alignment.Left;
    public float spacing = 100;
    public Vector3 elementOffset = new Vector3(0, 0);
    public int maxElementCount = 4;
    public bool reverseElementOrder = false;

    private PoolList<GUIElement_Base> m_elements;
    public int ElementCount
    {
        get
        {
            return m_elements != null ? m_elements.Count : 0;
        }
    }

    private Vector2 m_accumulatedSizeOffset;
    public Vector2 AccumulatedSizeOffset
    {
        get
        {
            return m_accumulatedSizeOffset;
        }
    }

    private UIWidget m_widget;

    public T AddElement<T>() where T : GUIElement_Base
    {
        // Builds the pool lazily, so adding works before Awake.
        Init();

        GUIElement_Base element = m_elements.Spawn();
        element.transform.localScale = Vector3.one;
        element.transform.localRotation = Quaternion.identity;

        // Returns null if the prefab is not a T.
        return element as T;
    }

    public T FindElement<T>(System.Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return null;
        }

        for (int i = 0, count = m_elements.Count; i < count; ++i)
        {
            var element = m_elements[i];
            // Casts directly, so a wrong T throws rather than skipping.
            if (match((T)element))
            {
                return (T)element;
            }
        }

        return null;
    }

    public T FindLastElement<T>(System.Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return null;
        }

        for (int i = m_elements.Count - 1; i >= 0; --i)
        {
            var element = m_elements[i];
            if (match((T)element))
            {
                return (T)element;
            }
        }

        return null;
    }

    public int FindElementIndex<T>(System.Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return -1;
        }

        // Gives -1 for no match, as with no pool.
        return m_elements.FindIndex((GUIElement_Base e) => { return match((T)e); });
    }

    public T GetElementAt<T>(int i) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return null;
        }

        // No bounds check; a bad index throws.
        return m_elements[i] as T;
    }

    public void RemoveElement<T>(System.Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return;
        }

        var element = FindElement<T>(match);

        // Unity's bool test, also false for a destroyed element.
        if (!element)
        {
            return;
        }

        // Removes only the first match.
        m_elements.Despawn(element);
    }

    public int RemoveAllElements<T>(System.Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return 0;
        }
        

        int count = 0;

        // The index moves on only when nothing was removed, since Despawn shifts the rest down.
        for (int i = 0; i < m_elements.Count; )
        {
            var element = m_elements[i];
            // Cast with as, so non-T elements reach match as null.
            if (match(element as T))
            {
                m_elements.Despawn(element);
                count++;
            }
            else
            {
                ++i;
            }
        }

        return count;
    }

    /// <summary>
    /// Removal comes first, so insertIndex counts without the moved element.
    /// </summary>
    public void MoveElement(int currentIndex, int insertIndex)
    {
        if (m_elements == null)
        {
            return;
        }

        var element = m_elements[currentIndex];

        m_elements.RemoveAt(currentIndex);
        m_elements.Insert(insertIndex, element);
    }

    public void Swap(int i, int j)
    {
        if (m_elements == null)
        {
            return;
        }

        var element = m_elements[j];

        m_elements[j] = m_elements[i];
        m_elements[i] = element;
    }

    public void SortElements<T>(System.Comparison<T> comparison) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return;
        }

        m_elements.Sort((GUIElement_Base a, GUIElement_Base b) => { return comparison((T)a, (T)b); });
    }

    public void ForEachElement<T>(System.Action<T> action) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return;
        }

        for (int i = 0; i < m_elements.Count; ++i)
        {
            action(m_elements[i] as T);
        }
    }

    public void RemoveElementAt(int i)
    {
        if (m_elements == null)
        {
            return;
        }

        m_elements.Despawn(m_elements[i]);
    }

    public void ReverseElements()
    {
        if (m_elements == null)
        {
            return;
        }

        m_elements.Reverse();
    }

    /// <summary>
    /// Grows from the pool or trims from the end to reach size; layout is left to
    /// UpdateElementPositions.
    /// </summary>
    public void Resize(int size)
    {
        if (m_elements == null)
        {
            Init();
        }

        while (m_elements.Count < size)
        {
            GUIElement_Base element = m_elements.Spawn();
            element.transform.localScale = Vector3.one;
        }

        while (m_elements.Count > size)
        {
            int lastElementIndex = m_elements.Count - 1;
            m_elements.Despawn(m_elements[lastElementIndex]);
        }
    }

    public void UpdateElementPositions()
    {
        if (m_elements != null)
        {
            UpdateElementPositions(m_elements);
        }
    }

    /// <summary>
    /// Lays out from the origin by a fixed step plus each SizeOffset and stores the total span in
    /// AccumulatedSizeOffset.
    /// </summary>
    public void UpdateElementPositions(IList<GUIElement_Base> elements)
    {
        Vector3 position = Vector3.zero;

        Vector3 offset = Vector3.zero;

        switch (alignment)
        {
            case Alignment.Custom:
                offset = elementOffset;
                break;

            case Alignment.Left: // +
                offset.x = spacing;
                break;

            case Alignment.Right: // -
                offset.x = -spacing;
                break;

            case Alignment.Top: // down
                offset.y = -spacing;
                break;

            case Alignment.Bottom: // up
                offset.y = spacing;
                break;

            // Centres the row: 3 elements at spacing 100 start at x = -100.
            case Alignment.CentreHorizontal:
                offset.x = spacing;
                position.x -= spacing * (elements.Count - 1) * 0.5f;
                break;

            case Alignment.CentreVertical:
                offset.y = -spacing;
                // Columns go downward, so the first starts above centre by half the span.
                position.y += spacing * (elements.Count - 1) * 0.5f;
                break;
        }

        // Reversed order adds up the total first and counts back, so the first element ends
        // farthest from the origin.
        if (reverseElementOrder)
        {
            m_accumulatedSizeOffset = Vector2.zero;
            for (int i = 0; i < elements.Count; ++i)
            {
                var element = elements[i];
                // Uses the total span even for centred layouts, so the centring start above is
                // dropped.
                m_accumulatedSizeOffset += (Vector2)offset;
                m_accumulatedSizeOffset += element.SizeOffset;
            }

            position = m_accumulatedSizeOffset;
            for (int i = 0; i < elements.Count; ++i)
            {
                var element = elements[i];
                position -= offset;
                position -= (Vector3)element.SizeOffset;

                element.transform.localPosition = position;
            }
        }
        else
        {
            for (int i = 0; i < elements.Count; ++i)
            {
                var element = elements[i];
                element.transform.localPosition = position;
                position += offset;
                position += (Vector3)element.SizeOffset;
            }

            m_accumulatedSizeOffset = position;
        }

        // Sets widget size from the span, but a zero axis keeps its old size, as a row has no
        // height.
        if (m_widget)
        {
            int width = (int)Mathf.Abs(m_accumulatedSizeOffset.x);
            if (width != 0)
            {
                m_widget.width = width;
            }

            int height = (int)Mathf.Abs(m_accumulatedSizeOffset.y);
            if (height != 0)
            {
                m_widget.height = height;
            }
        }
    }

    public void ClearElements()
    {
        if (m_elements != null)
        {
            m_elements.DespawnAll();
        }
    }

    /// <summary>
    /// New pool items start collapsed at scale zero; AddElement and Resize reset the scale to one.
    /// </summary>
    private void InitElement(GUIElement_Base element)
    {
        element.transform.localPosition = Vector3.zero;
        element.transform.localScale = Vector3.zero;
    }

    void Init()
    {
        if (m_elements == null)
        {
            // maxElementCount is passed to the pool here and not enforced elsewhere in this class.
            m_elements = new PoolList<GUIElement_Base>(elementPrefab, transform, maxElementCount, (element) => InitElement(element));
        }

        // The widget is looked up again each call.
        m_widget = GetComponent<UIWidget>();
    }

    void Awake()
    {
        Init();
    }
}
