/*
 * Runs a loading screen driven by an Animator. Once the animator reaches its loading state,
 * OnUpdate runs the stored load action, and the window hides itself when the animator reaches its
 * end state. ShowLoading fires load_finish 0.3 seconds after the action runs.
 * ShowLoadingManualHide instead waits for ManualHide to fire that trigger. GlobalVars.IsLoading is
 * set on show and cleared only when the window hides itself.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
public class UILoadingGame : UIWindow
{
    private Boolean m_isLoaded;
    private Animator m_anim;
    private Action m_loadAction;
    private Boolean m_isAutoHide;

    public static void ShowLoading(Action loadAction)
    {
        GlobalVars.IsLoading = true;
        UILoadingGame win = SingletonClass<UIWindowManager>.Singleton.GetUIWindow<UILoadingGame>();
        win.m_loadAction = loadAction;
        win.m_isAutoHide = true;
        win.ShowWindow();
    }

    public static void ShowLoadingManualHide(Action loadAction)
    {
        GlobalVars.IsLoading = true;
        UILoadingGame win = SingletonClass<UIWindowManager>.Singleton.GetUIWindow<UILoadingGame>();
        win.m_loadAction = loadAction;
        win.m_isAutoHide = false;
        win.ShowWindow();
    }
    public static void ManualHide()
    {
        UILoadingGame win = SingletonClass<UIWindowManager>.Singleton.GetUIWindow<UILoadingGame>();
        win.m_isAutoHide = true;
        win.m_anim.SetTrigger("load_finish");   
    }

    public override void OnCreate()
    {
        base.OnCreate();

        this.m_anim = this.GetChildComponent<Animator>("Anim");

        // Scales up to the screen width measured against 1136. For example, a width of 1334 gives
        // about 1.174, while narrower screens keep scale 1.
        float sx = CastleApplication.Singleton.Width / 1136.0f;
        if (sx > 1)
        {
            this.mUIObject.transform.localScale = new Vector3(sx, sx, 1.0f);
        }
    }

    public override void OnShow()
    {
        base.OnShow();

        this.m_isLoaded = false;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!m_isLoaded)
        {
            if (this.m_anim.GetCurrentAnimatorStateInfo(0).IsName("loading"))
            {
                // The action is taken and the field is nulled before it runs, and m_isLoaded stops
                // this branch from running again in the same show.
                Action action = this.m_loadAction;
                this.m_loadAction = null;

                this.m_isLoaded = true;

                action();

                // In manual mode, hiding waits until ManualHide sets m_isAutoHide and fires the
                // trigger.
                if (!this.m_isAutoHide)
                    return;

                Timer.AddDelayFunc(0.3f, () =>
                {
                    this.m_anim.SetTrigger("load_finish");
                });
            }
        }

        // Checked every frame after the load until the end state is reached.
        if (this.m_isLoaded && m_isAutoHide)
        {
            if (this.m_anim.GetCurrentAnimatorStateInfo(0).IsName("end"))
            {
                GlobalVars.IsLoading = false;
                this.HideWindow(isPlayBlurAnim: true);
            }
        }
    }

    public override void OnHide()
    {
        base.OnHide();
    }
}
