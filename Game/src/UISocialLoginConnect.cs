/*
 * Shows the progress and result of a social login, and reloads the map when a login brings in
 * server data. The static RefreshLoginingState lets login code reach the single instance kept in
 * m_this, either popping the window up or refreshing its widgets from the current login state. A
 * handler on the cloud login manager clears local progress on logout and syncs each listed manager
 * from the server on login success, flagging a map reload while in the map flow. Pressing OK then
 * shows a loading screen, tears down and asynchronously unloads the Map scene, and a per-frame
 * step loads it again once unloading finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Diagnostics;

public class UISocialLoginConnect : UIWindow 
{
	/// <summary>
	/// Assigned in OnCreate; until then, RefreshLoginingState returns without doing anything.
	/// </summary>
	static UISocialLoginConnect m_this;

	TweenRotation m_loadingAmi;
	UISprite m_loadingImg;
	UISprite m_Fbstate;
	UIButton m_okbtn;
	UIButton m_cancelBtn;
	UILabel m_loadingTxt;
	UITweener m_tweenLoadingIcon;

    /// <summary>
    /// Set by a login success while in the map flow and cleared on every show, so an earlier result
    /// cannot trigger a reload.
    /// </summary>
    bool isReloadMap = false;
    /// <summary>
    /// Shared between ReloadMap, which starts the unload, and ReloadMapStep2, which polls it each
    /// frame.
    /// </summary>
    AsyncOperation m_reloadMapOperation;
	
	public UISocialLoginConnect()
	{
	}

	#region UI-LifeTime
	
	public override void OnCreate ()
	{
		m_this = this;
		base.OnCreate ();

		m_loadingImg = GetChildComponent<UISprite> ("Loading");
		m_loadingAmi = GetChildComponent<TweenRotation> ("Loading");
		m_okbtn = GetChildComponent<UIButton> ("OKBtn");
		m_loadingTxt = GetChildComponent<UILabel> ("IntroduceLabel");
		m_cancelBtn = GetChildComponent<UIButton> ("CancelBtn");
		m_tweenLoadingIcon = GetChildComponent<UITweener> ("SocialLoadingFB");
		m_tweenLoadingIcon.gameObject.SetActive (true);
		// The state icon sits under the social loading object, so it is looked up relative to that
		// transform.
		m_Fbstate = UIToolkits.FindComponent<UISprite> (m_tweenLoadingIcon.transform, "FBState");

		this.AddChildComponentMouseClick ("OKBtn", OnOk);
		
		// The handler is added once at creation and never removed.
		if (CloudLoginManager.Instance != null)
		{
			CloudLoginManager.Instance.OnLoginStateChange += Instance_OnLoginStateChange;
		}
		
	}
	
	public static void RefreshLoginingState()
	{
		if (m_this == null)
			return;
		// A hidden window is popped up, while a visible one refreshes its widgets in place.
		if (m_this.Visible == false)
		{
			BaseApplication.BaseSingleton.mCurGameState.PopUpWindow (m_this);
		}
		else
		{
			m_this.RefreshState ();
		}
	}
	
	void RefreshState()
	{
		// On success, the text either reports the downloaded progress, formatted with the
		// available stage count, or greets the player by display name, depending on
		// GetNewProgress.
		if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.Success)
		{
			m_Fbstate.gameObject.SetActive (true);
			m_Fbstate.spriteName = "connectFBState1";
			m_loadingImg.gameObject.SetActive (false);
			m_cancelBtn.gameObject.SetActive (false);
			m_okbtn.gameObject.SetActive (true);
			UnityEngine.Debug.Log("url = " + CloudLoginManager.Instance.GetUserHeadStr(null));

			if (CloudLoginManager.Instance.GetNewProgress)
			{
				m_loadingTxt.text = string.Format (Localization.Get ("LoginSuccessProgressDownloaded"), LocalUser.Current.StageAvailableCount);
			}
			else
			{
				m_loadingTxt.text = string.Format (Localization.Get ("LoginSuccess"), LocalUser.Current.GetDisplayName ());
			}
		}
		
		// Failure shows the second state sprite along with the OK button. The two logging-in
		// states instead show the spinning loading image; only the SDK state also hides the cancel
		// button.
		if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.Failed)
		{
			m_Fbstate.gameObject.SetActive (true);
			m_loadingImg.gameObject.SetActive (false);
			m_okbtn.gameObject.SetActive (true);
			m_cancelBtn.gameObject.SetActive (false);
			m_Fbstate.spriteName = "connectFBState2";
			m_loadingTxt.text = Localization.Get ("WaitConnectSocialFaile");
		}
		else if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.LoginingToKii)
		{
			m_okbtn.gameObject.SetActive (false);
			m_Fbstate.gameObject.SetActive (false);
			m_loadingImg.gameObject.SetActive (true);
			m_loadingAmi.enabled = true;
			m_loadingTxt.text = Localization.Get ("WaitDownloadSocialData");
		}
		else if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.LoginingToSDK)
		{
			m_okbtn.gameObject.SetActive (false);
			m_Fbstate.gameObject.SetActive (false);
			m_cancelBtn.gameObject.SetActive (false);
			m_loadingImg.gameObject.SetActive (true);
			m_loadingAmi.enabled = true;
			m_loadingTxt.text = Localization.Get ("WaitConnectSocial");
		}
	}
	
	public override void OnShow ()
	{
		base.OnShow ();

		m_cancelBtn.gameObject.SetActive (false);
		GlobalVars.ShutDownSocialConnecting = false;
		
		RefreshState ();

        isReloadMap = false;
	}

	private float m_updatetime = 0f;

	public override void OnUpdate () 
	{
		base.OnUpdate ();

		if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.Success
		 && Timer.GetSysTimeSinceStartUp() - m_updatetime > 0.5f)
		{
		 	m_updatetime = Timer.GetSysTimeSinceStartUp ();
		}

	}

	void Instance_OnLoginStateChange (KiiLoginState state)
	{
		// Events that arrive while this window is hidden are ignored, so they neither clear nor
		// sync any data here.
		if (UIWindowManager.Singleton.IsVisible<UISocialLoginConnect> () == false)
			return;

		if (state == KiiLoginState.LogOut)
		{
			// Logout zeroes stage progress both in memory and in storage, then clears each
			// manager's local data.
			LocalUser.Current.StageAvailableCount = 0;
			LocalUser.Current.FinishedStageCount = 0;
			DB.SetInt ("StageAvailableCount", 0);
			DB.SetInt ("FinishedStageCount", 0);
			
			UserData.Singleton.ClearData();
			CastleMissionManager.Singleton.ClearData();
			CollectionManager.Singleton.ClearData();
			JungleManager.Singleton.ClearData();
			SelectMission.Singleton.ClearData();
			BuildingManager.Singleton.ClearData();
		}
		
		if (state == KiiLoginState.LoginSuccess)
		{
			bool isFullList = false;
			bool isNewData = false;
			// Login success pulls server data into each listed manager in turn.
			UserData.Singleton.SyncDataFromServer ();
			CastleMissionManager.Singleton.SyncDataFromServer (ref isFullList);
			CollectionManager.Singleton.SyncDataFromServer (ref isFullList);
			JungleManager.Singleton.SyncDataFromServer (ref isNewData);
			SelectMission.Singleton.SyncDataFromServer (ref isFullList);
			BuildingManager.Singleton.SyncDataFromServer (ref isNewData);
			StoryManager.Singleton.SyncDataFromServer ();
			
			// Only the map flow flags a reload; in other flows, OK just closes the popup.
			if (GlobalVars.CurAppFlow == TAppFlow.Map)
				isReloadMap = true;
		}
	}

	void OnOk()
	{
		// The loading screen is requested before the popup closes. ReloadMap runs as its callback,
		// and the screen stays up until ReloadMapStep2 hides it.
		if (isReloadMap)
		{
            UILoadingGame.ShowLoadingManualHide(ReloadMap);
		}

		BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow ();
	}

	void ReloadMap ()
	{
		HudManager.Instance.HideAllItem ();
		LoginState.Instance.CloseAllPopUpWindow ();
		UIDownloadProgress.RefreshUI ();
		FeedbackManager.Singleton.DestroyCurrent ();
		StoryManager.Singleton.DestroyCurrent ();
		// Map objects are unloaded before the scene itself. The scene unload is asynchronous, so
		// loading the scene again has to wait for it.
		MapGlobal.UnloadMap ();
		m_reloadMapOperation = SceneManager.UnloadSceneAsync ("Map");
        // PerFrameAction runs ReloadMapStep2 every frame until that method clears it.
        CastleApplication.Singleton.PerFrameAction = ReloadMapStep2;
	}

    void ReloadMapStep2()
    {
        // Map is loaded additively only after the unload has finished. The per-frame action is
        // then cleared so this block runs once, and the loading screen is hidden last.
        if (m_reloadMapOperation.isDone)
        {
            SceneManager.LoadScene("Map", LoadSceneMode.Additive);
            HudManager.Instance.ShowMapItems();
 
            CastleApplication.Singleton.PerFrameAction = null;
            UILoadingGame.ManualHide();
        }
    }
	#endregion
}
