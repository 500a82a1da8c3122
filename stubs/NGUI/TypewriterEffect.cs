// Stand-in for NGUI's TypewriterEffect: reveals the text of the UILabel on its object a few characters a frame.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    UILabel m_label;
    string m_fullText;
    float m_shown;
    bool m_active;

    // Takes the label's current text and types it again from the first character.
    public void ResetToBeginning()
    {
        m_label = GetComponent<UILabel>();
        m_fullText = m_label.text;
        m_shown = 0f;
        m_active = true;
        m_label.text = "";
    }

    void Update()
    {
        if (!m_active)
        {
            return;
        }
        m_shown += charsPerSecond * Time.deltaTime;
        if (m_shown >= m_fullText.Length)
        {
            Finish();
        }
        else
        {
            m_label.text = m_fullText.Substring(0, (int)m_shown);
        }
    }

    // Shows the whole text at once and fires onFinished, if still typing.
    public void Finish()
    {
        if (m_active)
        {
            m_active = false;
            m_label.text = m_fullText;
            EventDelegate.Execute(onFinished);
        }
    }
}
