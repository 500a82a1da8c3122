/*
 * A confirm/cancel message box that reuses one window. Show stores the text and both callbacks
 * before opening it, and OnShow copies the text into the labels. The middle button runs the
 * confirm callback and the close button runs the cancel callback, each once.
 */
using UnityEngine;
using System;

public class UIMessageBoxConfirm : UIWindow
{
	UILabel m_titleTxt;
	UILabel m_contentTxt;
	Action m_confirmCb;
	Action m_cancleCb;
    string m_content;
    string m_title;

	public override void OnCreate()
	{
		base.OnCreate ();

        m_titleTxt = GetChildComponent<UILabel>("Title");
		m_contentTxt = GetChildComponent<UILabel>("MessageLabel");
		AddChildComponentMouseClick("MidBtn", OnMidButton);
		AddChildComponentMouseClick("CloseBtn", OnBackKey);
	}

	public override void OnBackKey ()
	{
		HideWindow (true);
		// The callback is copied and the field is cleared before invoking it, so a callback that
		// calls Show again keeps its freshly stored callbacks.
		var callback = m_cancleCb;
		m_cancleCb = null;
		if (callback!=null)
		{
			callback ();
		}
	}

    public override void OnShow()
    {
        base.OnShow();

        m_titleTxt.text = m_title;
        m_contentTxt.text = m_content;
    }

    public static void Show(string msg, Action confirm, Action cancle, string title)
	{
        var win = UIWindowManager.Singleton.GetUIWindow<UIMessageBoxConfirm>();
		win.m_confirmCb = confirm;
		win.m_cancleCb = cancle;
        win.m_content = msg;
        win.m_title = title;
        win.ShowWindow();
	}

	void OnMidButton()
	{
		HideWindow (true);
		var callback = m_confirmCb;
		m_confirmCb = null;
		if (callback!=null)
		{
			callback ();
		}
	}
}
