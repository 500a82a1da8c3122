// Stand-in for NGUI's UIButton: runs onClick on the OnClick message while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    // NGUI turns the collider off: a disabled button gets no click at all.
    internal bool m_colliderEnabled = true;
    string m_normalSprite;

    public bool isEnabled
    {
        get { return enabled && m_colliderEnabled; }
        set { m_colliderEnabled = value; }
    }

    // The sprite shown in the normal state: also set on the sprite of this object.
    public string normalSprite
    {
        get { return m_normalSprite; }
        set
        {
            m_normalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = value;
            }
        }
    }

    void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
