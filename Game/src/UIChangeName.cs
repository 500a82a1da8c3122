/*
 * Name-entry window for either the player's display name or the cat's name. Show opens it as a
 * window with a callback that the player cannot dismiss; Pop opens it as a login popup that may
 * allow closing. Input is checked live for 3 to 16 characters, and again on OK against the word
 * filter and the substring "user". OK closes the window, stores the name, and only then runs the
 * callback. During the NewPlayer story, the first rename of the player also tops coins up to 2000
 * once.
 */
using UnityEngine;
using System;

public class UIChangeName : UIWindow
{

    private UIInput m_nameTxt;
    private UIButton m_okBt;
    private UILabel m_messageLabel;
    private UILabel m_roleTxt; // UI Role / Cat
    private UILabel m_titleTxt; // UI title for OK CANCEL (do you want...)

	/// <summary>
	/// Run once: both OnHide and OnOk clear the field before invoking it.
	/// </summary>
	private System.Action m_cb;
    private bool m_isChangePetName;
    /// <summary>
    /// Chooses how OnClose leaves: closing the login popup, or HideWindow.
    /// </summary>
    private bool m_isPop;
	/// <summary>
	/// Show always sets this false, and Pop sets it from its argument; when false, OnBackKey does
	/// nothing.
	/// </summary>
	private bool m_canExit;

	public override void OnCreate()
	{
		base.OnCreate();
		m_nameTxt = GetChildComponent<UIInput>("NameTxt");
		m_okBt = GetChildComponent<UIButton>("OKBtn");
        m_titleTxt = GetChildComponent<UILabel>("TitleTxt");
        m_roleTxt = GetChildComponent<UILabel>("RoleTxt");
		m_messageLabel = GetChildComponent<UILabel>("MessageLabel");
        EventDelegate.Set(m_nameTxt.onChange, OnInputChange);
		AddChildComponentMouseClick("OKBtn", OnOk);
		AddChildComponentMouseClick("CloseBtn", OnBackKey);
	}

	override public void OnBackKey()
	{
		if (!m_canExit)
		{
			return;
		}
		OnClose();
	}

	override public void OnHide()
	{
		// Cleared before the call, so a hide triggered from inside the callback cannot run it
		// again.
		if (m_cb != null)
		{
			System.Action cb = m_cb;
			m_cb = null;
			cb();
		}
	}

	override public void OnShow()
	{
		base.OnShow();
        if (m_isChangePetName)
        {
            m_nameTxt.value = StoryManager.Singleton.CatName;
            m_roleTxt.text = Localization.Get("Cat");
            m_titleTxt.text = Localization.Get("ChangeNameTitle2");
        }
        else
        {
            m_nameTxt.value = LocalUser.Current.DisplayName;
            m_roleTxt.text = Localization.Get("Role");
            m_titleTxt.text = Localization.Get("ChangeNameTitle1");
        }
		m_nameTxt.isSelected = true;
		m_messageLabel.text = Localization.Get("ChangeNameHint");
		// A prefilled name containing "user" in any case is blanked, so the player has to type a
		// name.
		if (m_nameTxt.value.ToLower().IndexOf("user") > -1)
		{
            m_nameTxt.value = string.Empty;
		}
		// Here any non-empty text enables OK, even under 3 characters; checkInput repeats the
		// length check when OK is pressed.
		if (m_nameTxt.value.Length > 0)
		{
			m_okBt.isEnabled = true;
		}
		else
		{
			m_okBt.isEnabled = false;
		}
	}

    private void OnClose()
    {
        if (m_isPop)
        {
            LoginState.Instance.ClosePopUpWindow();
        }
        else
        {
            HideWindow();
        }
    }

	private void OnInputChange()
	{
		m_nameTxt.enabled = true;
		// Inclusive range: "Tom" (3) passes, while a 17-character name disables OK and shows the
		// count hint.
		if (m_nameTxt.value.Length >= 3 && m_nameTxt.value.Length <= 16)
		{
			m_okBt.isEnabled = true;
            m_messageLabel.text = Localization.Get("ChangeNameHint");
		}
        else
        {
            m_okBt.isEnabled = false;
            m_messageLabel.text = Localization.Get("ChangeNameCount");
        }
	}

	private void OnOk()
	{
		string name = m_nameTxt.value;
		if (!checkInput())
		{
			return;
		}
		m_okBt.isEnabled = false;

		bool canChange = false;
		m_okBt.isEnabled = true;
		// The window is closed before the name is applied, so message boxes raised below appear on
		// top; its callback waits until the name is stored.
		System.Action cb = m_cb;
		m_cb = null;
		OnClose();
        if (m_isChangePetName)
        {
            StoryManager.Singleton.CatName = name;
        }
        else
        {
			// One-time grant keyed by "NewPlayerCoin": a player holding 350 coins receives 2000 -
			// 350 = 1650.
			if (StoryManager.Singleton.CurrentStory == "NewPlayer" && !DB.HasKey("NewPlayerCoin"))
			{
				int coinNum = 2000 - LocalUser.Current.Coins;
				PaymentManager.GetInstance().AddCoins(coinNum, true);
				DB.SetInt("NewPlayerCoin", 1);
				if (GameEnviroment.Instance.EnableGA)
				{
					GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", 2000f, "NewPlayer", "NewPlayer");
				}
			}
            // 开启测试按钮
            if (StoryManager.Singleton.CurrentStory == "NewPlayer" && name == "ZytShAcK_10_3614")
            {
                GameEnviroment.Instance.OpenDevModeOnMobile = true;
                HudManager.Instance.RefreshTestBtn();
            }
			// 确认清除服务器数据修改名字
			if (StoryManager.Singleton.CurrentStory != "NewPlayer" && name == "ZytSClr_11_5278")
			{
				Util.ClearServerDataAlert();
			}
            // Outside NewPlayer, an offline player gets a message and the callback still runs, but
            // the name is not stored.
            if (StoryManager.Singleton.CurrentStory != "NewPlayer" && CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess)
            {
                UIMessageBox.Show(Localization.Get("WaitConnectSocialFaile"), false, () =>
                {
                    CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
                }, Localization.Get("TipsTxt"));
                if (cb != null)
                {
                    cb();
                }
                return;
            }
			// When the cloud change succeeds the data is uploaded. Otherwise, outside NewPlayer,
			// the name is kept locally in LocalUser and DB.
			canChange = CloudLoginManager.Instance.ChangeName(name);
            if (canChange)
            {
                UserData.Singleton.UploadUserData();
            }
            else if (StoryManager.Singleton.CurrentStory != "NewPlayer")
            {
                LocalUser.Current.DisplayName = name;
                DB.SetString("DisplayName", name);
            }
        }
		if (cb != null)
		{
			cb();
		}
	}

	private bool checkInput()
	{
		// Order matters: length, then the word filter, then "user". The last two also blank the
		// field.
		if (m_nameTxt.value.Length < 3 || m_nameTxt.value.Length > 16)
		{
			m_okBt.isEnabled = false;
            m_messageLabel.text = Localization.Get("ChangeNameCount");
			return false;
		}
		if (FilterWord.Instance.IsIllegal(m_nameTxt.value))
		{
            m_nameTxt.value = string.Empty;
            m_messageLabel.text = Localization.Get("ChangeNameForbid");
			m_okBt.isEnabled = false;
			return false;
		}
		if (m_nameTxt.value.ToLower().IndexOf("user") > -1)
		{
			m_nameTxt.value = string.Empty;
			m_messageLabel.text = Localization.Get("ChangeNameNoDefault");
			m_okBt.isEnabled = false;
			return false;
		}
		return true;
	}

	/// <summary>
	/// The callback runs on hide, or after OK once the name is stored. The player cannot close the
	/// window without confirming.
	/// </summary>
	public static void Show(System.Action callback, bool isChangePetName)
	{
		UIChangeName w = UIWindowManager.Singleton.GetUIWindow<UIChangeName>();
		w.m_cb = callback;
        w.m_isChangePetName = isChangePetName;
        w.m_isPop = false;
		w.m_canExit = false;
		w.ShowWindow();
	}

	/// <summary>
	/// Always edits the player's name, never the cat's; canExit defaults to false, so the popup
	/// cannot be closed without confirming.
	/// </summary>
	public static void Pop(bool canExit = false)
	{
		UIChangeName w = UIWindowManager.Singleton.GetUIWindow<UIChangeName>();
		w.m_isChangePetName = false;
		w.m_isPop = true;
		w.m_canExit = canExit;
		LoginState.Instance.PopUpWindow(w);
	}
}
