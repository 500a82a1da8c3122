// Stand-in for NGUI's TweenColor: moves the color of the widget on its object from `from` to `to`.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    UIWidget m_widget;

    protected override void OnUpdate(float factor)
    {
        if (m_widget == null)
        {
            m_widget = GetComponent<UIWidget>();
        }
        if (m_widget != null)
        {
            m_widget.color = Color.Lerp(from, to, factor);
        }
    }
}
