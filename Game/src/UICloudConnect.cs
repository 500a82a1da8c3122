/*
 * Top-anchored network indicator that shows connecting, syncing, connected or failed states with
 * tweens, and hides itself two seconds after a finishing moment. OnCreate subscribes to
 * CloudLoginManager's login-state changes. On success it pulls data into each manager and then,
 * depending on the story, the app flow, and whether new progress or map changes arrived, returns
 * to the map, offers a reload, or refreshes download progress. A map reload runs in two steps: the
 * Map scene is unloaded asynchronously, then ReloadMapStep2 waits for that to finish and loads it
 * again additively.
 */
using UnityEngine;

public class UICloudConnect : UIWindow
{

    private TweenPosition m_connecting;
    private TweenPosition m_sync;
    private TweenPosition m_connected;
    private TweenPosition m_connectFailedBtn;
    /// <summary>
    /// Once a login has succeeded, ShowWifiState no longer shows the connecting indicator.
    /// </summary>
    private bool m_hasBeenSucceed = false;
    private AsyncOperation m_reloadMapOperation;
    /// <summary>
    /// Start time of the auto-hide countdown; zero keeps the indicator up indefinitely.
    /// </summary>
    private float m_displayTime;

    public override UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Top;
    }

    public override void OnCreate()
    {
        base.OnCreate();

        // If the manager does not exist when the window is created, no subscription is made and
        // login changes are never seen.
        if (CloudLoginManager.Instance != null)
        {
            CloudLoginManager.Instance.OnLoginStateChange += Instance_OnLoginStateChange;
        }

        m_connecting = GetChildComponent<TweenPosition>("Connecting");
        m_sync = GetChildComponent<TweenPosition>("Syncing");
        m_connected = GetChildComponent<TweenPosition>("Connected");
        m_connectFailedBtn = GetChildComponent<TweenPosition>("ConnectFailedBtn");

        AddChildComponentMouseClick("ConnectFailedBtn", OnReconnectBtn);
    }

    private void Instance_OnLoginStateChange(KiiLoginState state)
    {
        // Login changes are ignored while UISocialLoginConnect is visible.
        if (UIWindowManager.Singleton.IsVisible<UISocialLoginConnect>())
        {
            return;
        }

        if (state == KiiLoginState.LoginSuccess)
        {
            m_hasBeenSucceed = true;
            m_connecting.PlayReverse();

            m_connected.gameObject.SetActive(true);
            m_connected.PlayForward();
            m_displayTime = Timer.GetSysTimeSinceStartUp();

            // The managers set these flags by ref: "theme" changes come from JungleManager and
            // BuildingManager, and the others from the mission, collection and selection managers.
            bool isReloadMap = false;
            bool isReloadMapTheme = false;

            ///同步数据
            UserData.Singleton.SyncDataFromServer();
            CastleMissionManager.Singleton.SyncDataFromServer(ref isReloadMap);
            CollectionManager.Singleton.SyncDataFromServer(ref isReloadMap);
            JungleManager.Singleton.SyncDataFromServer(ref isReloadMapTheme);
            SelectMission.Singleton.SyncDataFromServer(ref isReloadMap);
            BuildingManager.Singleton.SyncDataFromServer(ref isReloadMapTheme);
            StoryManager.Singleton.SyncDataFromServer();

            // During NewPlayer, any new progress or map change leads to the reload prompt.
            if (StoryManager.Singleton.CurrentStory == "NewPlayer")
            {
                if (CloudLoginManager.Instance.GetNewProgress || isReloadMapTheme || isReloadMap)
                {
                    ShowReloadMap();
                }
            }
            else //不是新玩家剧情：
            {
                // Otherwise new progress wins: inside a game mode the player is sent back to the
                // map, and on any other flow except None the dialogs are hidden and map items
                // shown.
                if (CloudLoginManager.Instance.GetNewProgress)
                {
                    if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal ||
                        GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge ||
                        GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                    {
                        GameState.Instance.BackToMap();
                    }
                    else if (GlobalVars.CurAppFlow != TAppFlow.None)//玩家在Map场景
                    {
                        HideUI();
                        HudManager.Instance.ShowMapItems();
                    }
                }
                else if (isReloadMapTheme)
                {
                    ShowReloadMap();
                }
                else if (isReloadMap)
                {
                    // A change that affects the map but not its theme refreshes download progress
                    // directly in a game, and behind a message box elsewhere.
                    if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal ||
                    GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge ||
                    GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                    {
                        UIDownloadProgress.RefreshUI();
                    }
                    else
                    {
                        UIMessageBox.MessageMode = UIMessageBox.ButtonMode.JustOK;
                        UIMessageBox.SetMidButtonAction(UIDownloadProgress.RefreshUI);
                        UIMessageBox.Show(Localization.Get("DownloadProgress1"), false, null, "UIDownloadProgress");
                    }
                }
            }
        }

        if (state == KiiLoginState.LoginFailed)
        {
            // The retry button replaces the connecting tween only if that tween was showing. A
            // zero display time keeps the button up until retried.
            if (m_connecting.gameObject.activeSelf)
            {
                m_connecting.PlayReverse();
                m_connectFailedBtn.gameObject.SetActive(true);
                m_connectFailedBtn.PlayForward();
            }
            m_displayTime = 0;
        }
    }

    private void ShowReloadMap()
    {
        UIMessageBox.MessageMode = UIMessageBox.ButtonMode.JustOK;
        UIMessageBox.SetMidButtonAction(ConfirmNewProgress);
        UIMessageBox.Show(Localization.Get("DownloadProgress1"), false, null, "UIDownloadProgress");
        // The story is paused only when one is set.
        if (!string.IsNullOrEmpty(StoryManager.Singleton.CurrentStory))
        {
            StoryManager.Singleton.PauseStory();
            HideUI();
        }
    }

    public void ConfirmNewProgress()
    {
        // In a game mode only download progress is refreshed. On the Map flow a manual loading
        // screen covers the reload; other flows do nothing.
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal ||
            GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge ||
            GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
        {
            UIDownloadProgress.RefreshUI();
        }
        else if (GlobalVars.CurAppFlow == TAppFlow.Map) //当前是场景2(Map)
        {
            UILoadingGame.ShowLoadingManualHide(ReloadMap);
        }
    }

    private void ReloadMap()
    {
        UIDownloadProgress.RefreshUI();

        //卸载其他界面
        HideUI();
        HudManager.Instance.HideAllItem();
        LoginState.Instance.CloseAllPopUpWindow();
        
        UIDownloadProgress.RefreshUI();

        FeedbackManager.Singleton.DestroyCurrent();
        StoryManager.Singleton.DestroyCurrent();

        MapGlobal.UnloadMap();
        // The async handle is kept so ReloadMapStep2 can test isDone.
        m_reloadMapOperation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Map");
        // ReloadMapStep2 clears PerFrameAction itself once the unload has finished.
        CastleApplication.Singleton.PerFrameAction = ReloadMapStep2;
    }

    private void HideUI()
    {
        HideWindow<UIDialog>();
        HideWindow<UIDialogList>();
        HideWindow<UIDialogBase>();
        HideWindow<UIChangeName>();
        if (UIWindowManager.Singleton.IsVisible<UIStageInfo>())
        {
            CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
        }

    }

    /// <summary>
    /// Hides a window only if one already exists, so it never creates a window just to hide it.
    /// </summary>
    private void HideWindow<T>() where T: UIWindow, new()
    {
        T uiWindow = UIWindowManager.Singleton.GetUIWindowIfExist<T>();
        if (uiWindow != null)
        {
            uiWindow.HideWindow();
        }
    }

    private void ReloadMapStep2()
    {
        if (m_reloadMapOperation.isDone)
        {      
            // Loaded additively, then the loading screen installed by ConfirmNewProgress is hidden
            // manually.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Map", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            HudManager.Instance.ShowMapItems();
            CastleApplication.Singleton.PerFrameAction = null;
            UILoadingGame.ManualHide();
        }
    }

    private void OnReconnectBtn()
    {
        ShowWifiState();
        CloudLoginManager.Instance.RetryAutoLogin();
    }

    public override void OnShow()
    {
        base.OnShow();

        // Every indicator starts hidden; ShowWifiState or ShowSyncData activates one afterwards.
        m_connecting.gameObject.SetActive(false);
        m_sync.gameObject.SetActive(false);
        m_connected.gameObject.SetActive(false);
        m_connectFailedBtn.gameObject.SetActive(false);

    }

    public void ShowWifiState() 
    {
        // Nothing is shown while offline.
        if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.OffLine)
        {
            return;
        }
        
        if (m_hasBeenSucceed)
        {
            return;
        }

        ShowWindow();
        // Zero here means OnUpdate will not hide the window while connecting is still in progress.
        m_displayTime = 0.0f;

        m_connecting.gameObject.SetActive(true);
        m_connecting.enabled = true;
        m_connecting.PlayForward();

        m_sync.gameObject.SetActive(false);
        m_connected.gameObject.SetActive(false);
        m_connectFailedBtn.gameObject.SetActive(false);
    }

    public void ShowSyncData()
    {
        // Unlike ShowWifiState, this is not skipped after an earlier success.
        if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.OffLine)
        {
            return;
        }

        ShowWindow();
        m_displayTime = 0.0f;
        m_connecting.gameObject.SetActive(false);
        m_sync.gameObject.SetActive(true);
        m_sync.GetComponent<UISprite>().spriteName = "pic-netindicater-save";
        m_sync.enabled = true;
        m_sync.PlayForward();

        m_connected.gameObject.SetActive(false);
        m_connectFailedBtn.gameObject.SetActive(false);
    }

    public void SyncFailed()
    {
        m_sync.GetComponent<UISprite>().spriteName = "pic-netindicater-savefailed";
        // Swaps to the failure sprite and starts the two-second countdown.
        m_displayTime = Timer.GetSysTimeSinceStartUp();
    }

    public void SyncEnd()
    {
        m_displayTime = Timer.GetSysTimeSinceStartUp();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // For example, SyncEnd at 10.0 s hides the window on the first update after 12.0 s.
        if (m_displayTime > 0.0f && Timer.GetSysTimeSinceStartUp() - m_displayTime > 2.0f)
        {
            HideWindow();
        }

    }

}
