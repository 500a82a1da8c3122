// Stand-in for NGUI's UIEventListener: a per-object onClick run on the OnClick message.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick()
    {
        // Checks the buttons' flag in place of the collider NGUI turns off.
        foreach (UIButton button in GetComponents<UIButton>())
        {
            if (!button.m_colliderEnabled)
            {
                return;
            }
        }
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}
