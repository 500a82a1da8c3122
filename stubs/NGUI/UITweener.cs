// Stand-in for NGUI's UITweener: moves a factor between 0 and 1 over duration in the player loop and fires onFinished.
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    // Null or keyless (the art is not here) plays linearly.
    public AnimationCurve animationCurve;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float m_factor;
    float m_waited;
    bool m_forward = true;

    public AnimationOrTween.Direction direction
    {
        get { return m_forward ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse; }
        set { m_forward = value != AnimationOrTween.Direction.Reverse; }
    }

    // Runs while enabled: an enabled tween plays from where it stands.
    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_waited < delay)
        {
            m_waited += delta;
            return;
        }
        float step = duration > 0f ? delta / duration : 1f;
        m_factor += m_forward ? step : -step;
        if (style == Style.Loop)
        {
            m_factor -= Mathf.Floor(m_factor);
        }
        else if (style == Style.PingPong && (m_factor > 1f || m_factor < 0f))
        {
            m_factor = m_factor > 1f ? 2f - m_factor : -m_factor;
            m_forward = !m_forward;
        }
        if (style == Style.Once && (m_factor >= 1f || m_factor <= 0f))
        {
            m_factor = Mathf.Clamp01(m_factor);
            Sample(m_factor);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(m_factor);
        }
    }

    void Sample(float factor)
    {
        bool curved = animationCurve != null && animationCurve.length > 0;
        OnUpdate(curved ? animationCurve.Evaluate(factor) : factor);
    }

    // Applies the value for the factor; the plain tweener has none.
    protected virtual void OnUpdate(float factor)
    {
    }

    public void Play(bool forward)
    {
        m_forward = forward;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    // Back to the start of the current direction (the end for a reverse play), waiting the delay again.
    public void ResetToBeginning()
    {
        m_waited = 0f;
        m_factor = m_forward ? 0f : 1f;
        Sample(m_factor);
    }
}
