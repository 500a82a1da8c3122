/*
 * Runs the settings popup, with toggles for extra shader effects, music and sound effects, and
 * buttons for changing name, social login, language and rating. Each toggle flips a global flag,
 * its button sprite and a stored DB int (1 for on, 0 for off) together, so the setting persists.
 * OnShow rebuilds every toggle sprite from the current state, reloading the effects flag from
 * storage. It also hides the social button once logged in and positions the change-name button
 * around it. The map is blurred while the popup is shown.
 */
using UnityEngine;

public class UISetting : UIWindow
{
    UIButton m_openEffect;
    UIButton m_musicBtn;
    UIButton m_soundBtn;
    UIButton m_changeNameBtn;
    UIButton m_socialLoginBtn;

    public UISetting()
    { }

    #region UI-LifeTime

    public override void OnCreate()
    {
        base.OnCreate();

        m_openEffect = this.GetChildComponent<UIButton>("Body/AdvanceEffect/AdvanceEffectBtn");

        m_musicBtn = this.GetChildComponent<UIButton>("Body/Music/MusicBtn");
        m_soundBtn = this.GetChildComponent<UIButton>("Body/Sound/SoundBtn");

		// The same FacebookBtn object is kept here so OnShow can restyle or hide it, and it also
		// gets the login click handler below.
		m_socialLoginBtn = this.GetChildComponent<UIButton> ("FacebookBtn");

        // AddButtonClick returns the button, which is kept so OnShow can reposition it.
        m_changeNameBtn = AddButtonClick("ChangeNameBtn", OnChangeNameBtn);

        AddChildComponentMouseClick("FacebookBtn", OnFacebookLoginBtn);
        AddChildComponentMouseClick("LanguageBtn", OnLanguageBtn);
		AddChildComponentMouseClick("RateBtn", OnRateBtn);

        AddChildComponentMouseClick("CloseBtn", delegate()
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
        }
        );

        // Every toggle follows one pattern: play the click sound, then switch the sprite, the flag
        // and the stored value together so that none of them disagree.
        UIToolkits.AddChildComponentMouseClick(m_openEffect.gameObject, delegate()
            {
                Util.PlaySound("Button");

                if (GameEnviroment.Instance.UseShaderEffects)
                {
                    m_openEffect.normalSprite = "SwitchOff";
                    GameEnviroment.Instance.UseShaderEffects = false;
                    DB.SetInt("MoreEffect", 0);
                }
                else
                {
                    m_openEffect.normalSprite = "SwitchOn";
                    GameEnviroment.Instance.UseShaderEffects = true;
                    DB.SetInt("MoreEffect", 1);
                }
            }
        );

        UIToolkits.AddChildComponentMouseClick(m_musicBtn.gameObject, delegate()
        {
            Util.PlaySound("Button");

            if (GlobalVars.UseMusic)
            {
                m_musicBtn.normalSprite = "SwitchOff";
                GlobalVars.UseMusic = false;
                DB.SetInt("Music", 0);
            }
            else
            {
                m_musicBtn.normalSprite = "SwitchOn";
                GlobalVars.UseMusic = true;
                DB.SetInt("Music", 1);
            }

            // Audio is enabled or disabled first; turning music back on then restarts the track
            // that suits the current flow.
            AudioController.EnableMusic(GlobalVars.UseMusic);
            if (GlobalVars.UseMusic == true)
            {
                // Outside the normal, challenge and riddle game modes the map music plays; inside
                // them, GameUtil chooses the music.
                if (GlobalVars.CurAppFlow != TAppFlow.GameMode_Normal
                    && GlobalVars.CurAppFlow != TAppFlow.GameMode_Challenge
                    && GlobalVars.CurAppFlow != TAppFlow.GameMode_Riddle)
                {
                    AudioController.PlayMusic("MapMusic");
                }
                else
                {
                    GameUtil.PlayMusic();
                }
            }
        }
        );

        UIToolkits.AddChildComponentMouseClick(m_soundBtn.gameObject, delegate()
        {
            Util.PlaySound("Button");
            if (GlobalVars.UseSFX)
            {
                m_soundBtn.normalSprite = "SwitchOff";
                GlobalVars.UseSFX = false;
                DB.SetInt("SFX", 0);
            }
            else
            {
                m_soundBtn.normalSprite = "SwitchOn";
                GlobalVars.UseSFX = true;
                DB.SetInt("SFX", 1);
            }
        }
        );
    }

    public override void OnShow()
    {
        base.OnShow();

        m_openEffect.gameObject.SetActive(true);

        // The effects flag is reloaded from storage on every show, so the stored value overrides
        // the in-memory one. Any value of zero or less means off.
        GameEnviroment.Instance.UseShaderEffects = (DB.GetInt("MoreEffect") > 0 ? true : false);

        if (!GameEnviroment.Instance.UseShaderEffects)
        {
            m_openEffect.normalSprite = "SwitchOff";
        }
        else
        {
            m_openEffect.normalSprite = "SwitchOn";
        }

        if (GlobalVars.UseMusic)
        {
            m_musicBtn.normalSprite = "SwitchOn";
        }
        else
        {
            m_musicBtn.normalSprite = "SwitchOff";
        }
        if (GlobalVars.UseSFX)
        {
            m_soundBtn.normalSprite = "SwitchOn";
        }
        else
        {
            m_soundBtn.normalSprite = "SwitchOff";
        }

        MapGlobal.Blur(true);

        if (SocialLoginManager.Instance != null)
        {
            // The social button's look is set from the current social login state.
            UILogin.RefreshSocialLoginBtn(m_socialLoginBtn, SocialLoginManager.Instance.CurrentLoginState);
        }

        // Once the player is logged in, the social button is hidden on every show.
        if (SocialLoginManager.Instance.HasLogined())
        {
            this.m_socialLoginBtn.gameObject.SetActive(false);
        }
        // While the social button is visible, the change-name button moves to x = -100 beside it;
        // otherwise it is centred at x = 0. The two-argument Vector3 keeps the current y and sets
        // z to 0.
        if (this.m_socialLoginBtn.gameObject.activeSelf)
        {
            this.m_changeNameBtn.transform.localPosition = new Vector3(-100, this.m_changeNameBtn.transform.localPosition.y);
        }
        else
        {
            this.m_changeNameBtn.transform.localPosition = new Vector3(0, this.m_changeNameBtn.transform.localPosition.y);
        }
    }

    public override void OnHide()
    {
        base.OnHide();

        MapGlobal.Blur(false);
    }

    #endregion

    #region UI-ButtonFunction

    void OnChangeNameBtn()
    {
        UIChangeName.Pop();
    }

    void OnFacebookLoginBtn()
    {
        // One button serves both actions: it logs out when logged in and logs in otherwise.
        if (SocialLoginManager.Instance.HasLogined())
        {
            SocialLoginManager.Instance.LogOut();
        }
        else
        {
            SocialLoginManager.Instance.Login();
        }
    }

    void OnLanguageBtn()
    {
        // The language window is opened through LoginState's popup handling.
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIChangeLanguage>());
    }

	void OnRateBtn ()
	{
        // Opens the rating URL from the environment config, then adds a "rate" count and, if
        // analytics is on, logs a design event.
        Application.OpenURL(GameEnviroment.Instance.RateUrl);

        AdjustManager.Singleton.AddCount("rate");
		if(GameEnviroment.Instance.EnableGA)
			GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent ("Comment:UISetting");
	}

    #endregion
}
