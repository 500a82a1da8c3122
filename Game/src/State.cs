using System.Collections.Generic;

// A screen of the application (map or level) and its stack of pop-up windows.
public abstract class State
{
    // The current pop-up; the ones it was opened over wait in m_underWindows.
    protected UIWindow m_popUpWindow;

    private readonly List<UIWindow> m_underWindows = new List<UIWindow>();

    // How many pop-ups lie under the current one.
    public int SubWindowCount
    {
        get { return m_underWindows.Count; }
    }

    public virtual void OnCreate()
    {
    }

    public virtual void DoInitState()
    {
    }

    public virtual void DoDeInitState()
    {
        CloseAllPopUpWindow();
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void OnBackKey()
    {
    }

    public abstract void PopUpStoreUI();

    public abstract void PopUpStageInfo();

    public abstract void PopNoMoreHeart();

    // Replaces every open pop-up with this one.
    public virtual void PopUpWindow(UIWindow window)
    {
        CloseAllPopUpWindow();
        m_popUpWindow = window;
        window.ShowWindow();
    }

    // Opens on top of the current pop-up, which comes back when this one closes.
    public void PopUpSubWindow(UIWindow window)
    {
        if (m_popUpWindow != null)
        {
            m_underWindows.Add(m_popUpWindow);
        }
        m_popUpWindow = window;
        window.ShowWindow();
    }

    // Closes the current pop-up (and destroys it when bCloseAfterHide); false when none is open.
    public virtual bool ClosePopUpWindow(bool isPlayBlurAnim = true, bool bCloseAfterHide = true)
    {
        if (m_popUpWindow == null)
        {
            return false;
        }
        UIWindow window = TakePopUpWindow();
        window.OnCloseWindow();
        window.HideWindow(isPlayBlurAnim);
        if (bCloseAfterHide)
        {
            UIWindowManager.Singleton.DestroyWindow(window);
        }
        return true;
    }

    public void CloseAllPopUpWindow()
    {
        while (m_popUpWindow != null)
        {
            TakePopUpWindow().HideWindow();
        }
    }

    public UIWindow GetPopUpWindow()
    {
        return m_popUpWindow;
    }

    // Takes the current pop-up off the stack; the one under it becomes current.
    private UIWindow TakePopUpWindow()
    {
        UIWindow window = m_popUpWindow;
        m_popUpWindow = null;
        int last = m_underWindows.Count - 1;
        if (last >= 0)
        {
            m_popUpWindow = m_underWindows[last];
            m_underWindows.RemoveAt(last);
        }
        return window;
    }
}
