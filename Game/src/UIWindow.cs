using System;
using UnityEngine;

// A window: an instance of the prefab "UIPrefab/<prefabName>" under one of UIWindowManager's anchors,
// shown and hidden through ShowWindow/HideWindow. Show and hide effects finish at once.
public class UIWindow
{
    public enum WindowCamera
    {
        GameCamera,
        UICamera,
    }

    public string prefabName;
    public GameObject mUIObject;

    private UIWindowStateEnum m_state = UIWindowStateEnum.Hide;
    private Action m_showCallback;
    private Action m_hideCallback;

    public UIWindow()
    {
        prefabName = GetType().Name;
    }

    public UIWindow(string prefabName)
    {
        this.prefabName = prefabName;
    }

    public Camera CurCamera { get; private set; }

    public bool Visible
    {
        get { return m_state == UIWindowStateEnum.Show || m_state == UIWindowStateEnum.PlayingShowEffect; }
        set
        {
            if (value)
            {
                ShowWindow();
            }
            else
            {
                HideWindow();
            }
        }
    }

    // Called by UIWindowManager: loads the prefab under parent, then OnCreate; the window starts hidden.
    internal void Create(Transform parent, Camera camera)
    {
        mUIObject = UnityEngine.Object.Instantiate(Resources.Load("UIPrefab/" + prefabName)) as GameObject;
        mUIObject.name = prefabName;
        mUIObject.transform.parent = parent;
        mUIObject.transform.localPosition = Vector3.zero;
        mUIObject.transform.localScale = Vector3.one;
        CurCamera = camera;
        OnCreate();
        mUIObject.SetActive(false);
    }

    public virtual UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Center;
    }

    public virtual WindowCamera GetDefaultCamera()
    {
        return WindowCamera.UICamera;
    }

    public virtual void OnCreate()
    {
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnHide()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnShowEffectPlayOver()
    {
    }

    public virtual void OnHideEffectPlayOver()
    {
    }

    // Called when a state closes this window as its pop-up.
    public virtual void OnCloseWindow()
    {
    }

    // The back key closes the window when it is the current pop-up.
    public virtual void OnBackKey()
    {
        State state = BaseApplication.BaseSingleton.mCurGameState;
        if (state.GetPopUpWindow() == this)
        {
            state.ClosePopUpWindow();
        }
    }

    // Runs once, after the next show.
    public void SetShowWindowCallback(Action callback)
    {
        m_showCallback = callback;
    }

    // Runs once, after the next hide.
    public void SetHideWindowCallback(Action callback)
    {
        m_hideCallback = callback;
    }

    public void ShowWindow()
    {
        if (m_state != UIWindowStateEnum.Show)
        {
            m_state = UIWindowStateEnum.PlayingShowEffect;
            mUIObject.SetActive(true);
            OnShow();
            m_state = UIWindowStateEnum.Show;
            OnShowEffectPlayOver();
        }
        Action callback = m_showCallback;
        m_showCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    // No hide effect is played, so isPlayBlurAnim changes nothing. A hide from inside OnHide is ignored.
    public void HideWindow(bool isPlayBlurAnim = true)
    {
        if (m_state == UIWindowStateEnum.Hide || m_state == UIWindowStateEnum.PlayingHideEffect)
        {
            return;
        }
        m_state = UIWindowStateEnum.PlayingHideEffect;
        OnHide();
        mUIObject.SetActive(false);
        m_state = UIWindowStateEnum.Hide;
        OnHideEffectPlayOver();
        Action callback = m_hideCallback;
        m_hideCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    public T GetChildComponent<T>(string path) where T : Component
    {
        return UIToolkits.FindComponent<T>(mUIObject.transform, path);
    }

    public void AddChildComponentMouseClick(string childName, EventDelegate.Callback callback)
    {
        Transform child = UIToolkits.FindChild(mUIObject.transform, childName);
        UIToolkits.AddChildComponentMouseClick(child.gameObject, callback);
    }

    public UIButton AddButtonClick(string childName, EventDelegate.Callback callback)
    {
        UIButton button = GetChildComponent<UIButton>(childName);
        UIToolkits.AddChildComponentMouseClick(button.gameObject, callback);
        return button;
    }

    protected static void Destroy(UnityEngine.Object obj)
    {
        UnityEngine.Object.Destroy(obj);
    }
}
