using System;
using System.Collections.Generic;

// The tutorial hint window: shows the loaded hints one by one, NextBtn moves on.
public class UIFTUENew : UIWindow
{
    private List<FtueItem> m_items;
    private int m_step;
    private Action m_onFinished;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("NextBtn", OnNext);
    }

    public void LoadFtueData(List<FtueItem> items)
    {
        m_items = items;
    }

    public void ShowFTUE(Action onFinished = null)
    {
        m_onFinished = onFinished;
        m_step = 0;
        ShowStep();
        ShowWindow();
    }

    private void ShowStep()
    {
        GetChildComponent<UILabel>("Dialog").text = Localization.Get(m_items[m_step].Dialog);
    }

    private void OnNext()
    {
        m_step++;
        if (m_step < m_items.Count)
        {
            ShowStep();
            return;
        }
        HideWindow();
        // Gone through: the tutorial ends, and the map's queued windows may pop up again.
        FtueManager.Instance.ClearFtue();
        if (m_onFinished != null)
        {
            m_onFinished();
        }
    }
}
