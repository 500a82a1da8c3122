/*
 * Makes the UILabel on this object a shadow of the label on its parent. Init runs from Start: it
 * finds the parent label, renames this object after it and copies its layout settings once. Update
 * then copies only the text each frame, so later changes to the parent's size, alignment or depth
 * are not followed.
 */
using System;
using UnityEngine;

 [ExecuteInEditMode] //不运行游戏的时候也能起作用
    public class UILabelImgShadow : MonoBehaviour
    {
        private UILabel m_label;
        private UILabel m_shadowLabel;

        void Start()
        {
            Init();
        }
        void Init()
        {
            if (m_label == null)
            {
                m_label = transform.parent.GetComponent<UILabel>();
                if (m_label == null)
                {
                    throw new Exception("没有找到UILabel!");
                }
            }

            this.name = m_label.name + "_shadow";

            m_shadowLabel = gameObject.GetComponent<UILabel>();

            SetShadow();
             
        }

        private void SetShadow()
        {
            m_shadowLabel.fontSize = m_label.fontSize;
            m_shadowLabel.overflowMethod = m_label.overflowMethod;
            m_shadowLabel.alignment = m_label.alignment;
            m_shadowLabel.width = m_label.width;
            m_shadowLabel.height = m_label.height;
            // Two below the parent's depth, so the shadow is drawn behind the label it copies.
            m_shadowLabel.depth = m_label.depth - 2;
            m_shadowLabel.pivot = m_label.pivot;
            m_shadowLabel.applyGradient = false;

            //这里必须这样写
            m_shadowLabel.transform.localPosition = Vector3.zero;
        }
        void Update()
        {
            m_shadowLabel.text = m_label.text;
        }
    }
