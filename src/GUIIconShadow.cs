using UnityEngine;

[RequireComponent (typeof (UISprite))]
[ExecuteInEditMode()]
public class GUIIconShadow : MonoBehaviour
{
    public UISprite parentSprite;

    private UISprite m_sprite;

    void Awake()
    {
        m_sprite = GetComponent<UISprite>();
    }

    public void Update()
    {
        // This copies the parent's sprite every frame, and in the editor too, so the shadow always
        // matches the icon.
        m_sprite.spriteName = parentSprite.spriteName;
    }
}
