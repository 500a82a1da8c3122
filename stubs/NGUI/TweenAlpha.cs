// Stand-in for NGUI's TweenAlpha: fades the alpha of the widget or panel on its object from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect m_rect;

    protected override void OnUpdate(float factor)
    {
        if (m_rect == null)
        {
            m_rect = GetComponent<UIRect>();
        }
        if (m_rect != null)
        {
            m_rect.alpha = Mathf.Lerp(from, to, factor);
        }
    }
}
