/*
 * Runs the title screen. The first logo swaps to the second after 2 seconds through a PrivateTimer
 * ticked in OnUpdate. The social login button is shown or hidden from network reachability and
 * login state. The login button covers the screen with UILoading, hides this window and calls
 * EnterGame, and it destroys this window once the cover lifts. EnterGame loads the Map scene
 * additively and then either starts the new-player story or shows the map items.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UILogin : UIWindow
{
    private PrivateTimer m_timer;

	private Transform m_logo;
	private Transform m_logo2;

	UIButton m_socialLoginBtn;
    /// <summary>
    /// Set on the first login click and cleared only in OnShow, so repeated clicks do nothing.
    /// </summary>
    private Boolean m_lock;

    public override void OnCreate()
    {
        base.OnCreate();

        this.m_logo = this.GetChildComponent<Transform>("BG/logo");
		this.m_logo2 = this.GetChildComponent<Transform>("BG/logo2");

		m_socialLoginBtn = GetChildComponent<UIButton>("FacebookBtn");
        this.AddChildComponentMouseClick("LoginBtn", this.OnLoginBtn);
		this.AddChildComponentMouseClick("FacebookBtn", OnFacebookLoginBtn);
		
		Transform testMode = GetChildComponent<Transform>("TestMode");
		// The test-mode object is shown only when OpenDevModeOnMobile is on.
		testMode.gameObject.SetActive(GameEnviroment.Instance.OpenDevModeOnMobile);

        float sx = CastleApplication.Singleton.Width / 1136.0f;
        // Unlike the loading screen, this always applies width/1136, so it also shrinks; for
        // example, a width of 960 gives about 0.845.
        this.mUIObject.transform.localScale = new Vector3(sx, sx, 1.0f);
    }

    public override void OnBackKey()
    {}

    public override void OnShow()
    {
        base.OnShow();

        this.m_lock = false;

        SingletonClass<HudManager>.Instance.HideAllItem();

        this.m_logo.gameObject.SetActive(true);
		this.m_logo2.gameObject.SetActive(false);

        // A new timer is made on each show; OnUpdate ticks it, and login stops it with
        // NotifyDestroy.
        this.m_timer = new PrivateTimer(2f, () =>
            {
                this.m_logo.gameObject.SetActive(false);
				this.m_logo2.gameObject.SetActive(true);
            });

		GlobalVars.InitFinished = true;
		if (SocialLoginManager.Instance != null)
		{
			RefreshLoginUI (SocialLoginManager.Instance.CurrentLoginState);
		}
		if (SocialLoginManager.Instance.HasLogined ()) m_socialLoginBtn.gameObject.SetActive (false);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        this.m_timer.Update();
    }

	public void RefreshLoginUI(SocialLoginState state = SocialLoginState.UnLogin)
	{
        RefreshSocialLoginBtn(this.m_socialLoginBtn, state);
	}
    
    public static void RefreshSocialLoginBtn(UIButton socialLoginBtn,SocialLoginState state)
    {
        // Without a network, the button is hidden whatever the login state.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            socialLoginBtn.gameObject.SetActive(false);
            return;
        }

        if(state == SocialLoginState.Success)
        {
            socialLoginBtn.gameObject.SetActive(false);
        }
        else if (state == SocialLoginState.LoginingToKii || state == SocialLoginState.LoginingToSDK)
        {
            // While a login is in progress, the button is both hidden and disabled; other
            // non-success states show and enable it.
            socialLoginBtn.gameObject.SetActive(false);
            socialLoginBtn.enabled = false;
        }
        else
        {
            socialLoginBtn.gameObject.SetActive(true);
            socialLoginBtn.enabled = true;
        }
    }

    private void OnLoginBtn()
    {
        if (this.m_lock)
            return;

        this.m_lock = true;
        UILoading.ShowLoading(delegate
        {
            this.HideWindow(isPlayBlurAnim: true);
            this.m_timer.NotifyDestroy();

            EnterGame();

            // 0.3 s after entering the game, the cover lifts, and the login window is destroyed
            // once it is gone.
            Timer.AddDelayFunc(0.3f, () => UILoading.HideLoading(() => UIWindowManager.Singleton.DestroyWindow(this)));
        });

        Util.PlaySound("Button");
    }

	void OnFacebookLoginBtn ()
	{
		SocialLoginManager.Instance.Login ();
	}
	
    public static void EnterGame()
    {
        FlyEffectManager.CheckInit();

        CastleApplication.Singleton.EnterLoading();

        GlobalVars.CurAppFlow = TAppFlow.Map;

        SceneManager.LoadScene("Map", LoadSceneMode.Additive);

        // Runs only when exactly one stage is available. For example, a user with one stage and a
        // changed name returns early, so neither branch's HUD setup runs.
        if (LocalUser.Current.StageAvailableCount == 1)
        {
            if (!LocalUser.Current.IsDefaultName())
                return;

            MapGlobal.lastMapZoom = 0.9f;
            SingletonClass<HudManager>.Instance.HideAllItem();

            // Half a second later, the starter step fires, the menu refreshes and the new-player
            // story starts.
            Timer.AddDelayFunc(0.5f, () =>
            {
                GlobalVars.InvokeStarterStep(StarterStep.ClickPlayBtn);
                SingletonClass<HudManager>.Instance.RefreshMenu();
                SingletonClass<StoryManager>.Singleton.StartStory("NewPlayer", null);
            });
        }
        else
        {
            SingletonClass<HudManager>.Instance.ShowMapItems();
        }
    }
}
