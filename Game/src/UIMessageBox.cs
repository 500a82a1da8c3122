/*
 * Show and ShowConfirm both go through Prepare. Prepare reuses the window from UIWindowManager,
 * fills its labels, shows buttons by MessageMode and clears old actions. Each caller then wires
 * its own actions and pops the box up through the current state. Press routes every click.
 */
using System;

// A message pop-up with an OK button (JustOK) or two buttons (LeftOk_RightCancle).
// A button with an action runs it (the callers' actions close the box); one without closes the box.
public class UIMessageBox : UIWindow
{
    public enum ButtonMode
    {
        JustOK,
        LeftOk_RightCancle,
    }

    // The button layout of the next box.
    public static ButtonMode MessageMode;

    /// <summary>
    /// This is static, so it is set before a Show call. Show takes it and clears it, so it serves
    /// one box only; ShowConfirm leaves it waiting for the next Show.
    /// </summary>
    private static Action m_midAction;

    private Action m_onOk;
    private Action m_onLeft;
    private Action m_onRight;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () => Press(m_onOk));
        AddChildComponentMouseClick("LeftBtn", () => Press(m_onLeft));
        AddChildComponentMouseClick("RightBtn", () => Press(m_onRight));
        AddChildComponentMouseClick("CloseBtn", () => Press(null));
    }

    // The OK button of the next box also runs this, before its own action or the close.
    public static void SetMidButtonAction(Action action)
    {
        m_midAction = action;
    }

    public static void Show(string msg, bool showCloseBtn, Action onOk, string title)
    {
        UIMessageBox box = Prepare(msg, showCloseBtn, title);
        Action midAction = m_midAction;
        m_midAction = null;
        // The OK action runs midAction, then onOk through Press. When onOk is null, the box closes
        // after midAction.
        box.m_onOk = () =>
        {
            if (midAction != null)
            {
                midAction();
            }
            box.Press(onOk);
        };
        // PopUpWindow first closes every open pop-up, so a message box replaces the others instead
        // of stacking on them.
        BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(box);
    }

    public static void ShowConfirm(string msg, bool showCloseBtn, Action onLeft, Action onRight, string leftText, string rightText, string title)
    {
        UIMessageBox box = Prepare(msg, showCloseBtn, title);
        box.m_onLeft = onLeft;
        box.m_onRight = onRight;
        box.GetChildComponent<UILabel>("LeftBtn/Label").text = leftText;
        box.GetChildComponent<UILabel>("RightBtn/Label").text = rightText;
        BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(box);
    }

    private static UIMessageBox Prepare(string msg, bool showCloseBtn, string title)
    {
        UIMessageBox box = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
        box.GetChildComponent<UILabel>("MessageLabel").text = msg;
        box.GetChildComponent<UILabel>("TitleLabel").text = title;
        box.GetChildComponent<UnityEngine.Transform>("CloseBtn").gameObject.SetActive(showCloseBtn);
        // MessageMode is read here, so it must be set before Show or ShowConfirm.
        bool justOk = MessageMode == ButtonMode.JustOK;
        box.GetChildComponent<UnityEngine.Transform>("OKBtn").gameObject.SetActive(justOk);
        box.GetChildComponent<UnityEngine.Transform>("LeftBtn").gameObject.SetActive(!justOk);
        box.GetChildComponent<UnityEngine.Transform>("RightBtn").gameObject.SetActive(!justOk);
        // The window is reused, so a previous box's actions are dropped here. A button left
        // without an action just closes the box.
        box.m_onOk = null;
        box.m_onLeft = null;
        box.m_onRight = null;
        return box;
    }

    private void Press(Action action)
    {
        if (action != null)
        {
            action();
            return;
        }
        State state = BaseApplication.BaseSingleton.mCurGameState;
        // A box that is no longer the current pop-up does not close whatever is on top.
        if (state.GetPopUpWindow() == this)
        {
            state.ClosePopUpWindow();
        }
    }
}
