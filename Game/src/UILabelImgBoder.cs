/*
 * Mirrors the parent object's UILabel onto a second UILabel on this object, one depth below it.
 * Start copies size, font and alignment once; Update copies only the text each frame, so later
 * layout changes on the parent aren't followed.
 */
using UnityEngine;
using System;



[ExecuteInEditMode]
public class UILabelImgBoder : MonoBehaviour
{
    private UILabel m_label;
    private UILabel m_boderlabel;

    public UILabelImgBoder()
    {
        
    }

    void Start()
    {
        Init();
    }

    private void Init()
    {
        if (m_label == null)
        {
            // This object must be a child of the label it copies, or Init throws.
            m_label = this.transform.parent.GetComponent<UILabel>();
            //获得父物体上的label
            if (m_label == null) throw new Exception("没有找到UILabel!");
        }
        this.name = m_label.name + "_boder";

        if (m_boderlabel == null)
        {
            m_boderlabel = GetComponent<UILabel>();
            
        }
        SetBoder();
    }

    private void SetBoder()
    {
        m_boderlabel.fontSize = m_label.fontSize;
        m_boderlabel.overflowMethod = m_label.overflowMethod;
        m_boderlabel.alignment = m_label.alignment;
        m_boderlabel.width = m_label.width;
        m_boderlabel.height = m_label.height;
        // One depth lower so this copy draws behind the parent's text.
        m_boderlabel.depth = m_label.depth - 1;
        m_boderlabel.pivot = m_label.pivot;
        m_boderlabel.applyGradient = false;
        m_boderlabel.transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        m_boderlabel.text = m_label.text;
        // Re-enabled every frame, so disabling this label alone never lasts.
        m_boderlabel.enabled = true;
    }
}
