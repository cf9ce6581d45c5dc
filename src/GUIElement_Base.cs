using UnityEngine;

/// <summary>
/// Base for list elements; SizeOffset adds extra space after an element when GUIElementList lays it
/// out.
/// </summary>
public class GUIElement_Base : MonoBehaviour
{
    public virtual Vector2 SizeOffset
    {
        get
        {
            return Vector2.zero;
        }
    }
}
