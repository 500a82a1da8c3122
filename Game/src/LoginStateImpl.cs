/*
 * Drives the map and login screen state, registering itself as both LoginStateImpl.Instance and
 * LoginState.Instance when created. Opening and closing popups is wrapped with HUD visibility,
 * tutorial overlays keyed by window prefab, map input toggling, blur and sounds. On entering the
 * state it either runs a pending game-finish callback or shows post-game messages, then clears
 * backFromGame. Each Update fades out the loading panel on the fourth frame and, at most once a
 * second, pops queued map windows, checking the daily reward once per instance. GotoGame moves to
 * the game state behind a loading screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class LoginStateImpl : LoginState
{
    public static LoginStateImpl Instance;
    private UINoMoreHearts m_noMoreHearts = null;
    private UIStore m_storeUI = null;
    /// <summary>
    /// Found by name in OnCreate. While it is non-null, Update counts frames toward its removal.
    /// </summary>
    private GameObject m_loadingPanel = null;
    /// <summary>
    /// Read and reset in DoInitState, so post-game messages show only on the first entry after a
    /// game.
    /// </summary>
    public bool backFromGame;
    #region override functions

    public override void PopChallengeListUI()
    {
         
    }

    public override void PopUpStoreUI()
    {
        // The store opens on the coin tab as a sub window.
        m_storeUI = UIWindowManager.Singleton.GetUIWindow<UIStore>();
        m_storeUI.SetTab(UIStore.StoreTab.COIN);
        PopUpSubWindow(m_storeUI);
    }

    public override void PopUpStageInfo()
    {
        
    }

    public override void PopUpInviteFriend()
    {

    }

    public override void PopUpWindow(UIWindow pWindow)
    {
        if (SingletonClass<HudManager>.Instance != null)
            SingletonClass<HudManager>.Instance.HideAllItem();

        // If the current tutorial has a step for this prefab, a mask window is shown at once and
        // hidden only when the tutorial window's show callback runs.
        UIWindow ftuemask = null;
        if (FtueManager.Instance != null && FtueManager.Instance.HasFtue() && FtueManager.Instance.CurrentFtue.HasPopWindowFtue(pWindow.prefabName))
        {
            ftuemask = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIFTUEMask", UIWindowManager.Anchor.Center, false, true);
            ftuemask.ShowWindow();
        }

        // Runs once the window is shown, loading any MsgBox_Open tutorial items for its prefab.
        pWindow.SetShowWindowCallback(() =>
        {
            if (FtueManager.Instance != null && FtueManager.Instance.HasFtue())
            {
                List<FtueItem> ftueitems = FtueManager.Instance.CurrentFtue.GetWindowFtue(pWindow.prefabName, FtueType.MsgBox_Open);
                if (ftueitems.Count > 0)
                {
                    FtueManager.Instance.ChangeUIParent(true);
                    UIFTUENew FTUEwindow = UIWindowManager.Singleton.GetUIWindow<UIFTUENew>();
                    FTUEwindow.LoadFtueData(ftueitems);
                    FTUEwindow.SetShowWindowCallback(() =>
                    {
                        if (ftuemask != null)
                            ftuemask.HideWindow(true);
                    });
                    FTUEwindow.ShowFTUE();
                }
            }
        });
        // Map input stays off while a popup is open; ClosePopUpWindow turns it back on once no sub
        // windows remain.
        MapGlobal.MapEnable = false;
        Util.PlaySound("26UIIn");
        base.PopUpWindow(pWindow);
        // Only message boxes blur the map, and ClosePopUpWindow undoes the blur for the same type.
        if (pWindow.GetType() == typeof(UIMessageBox))
            MapGlobal.Blur(true);
    }

    public override bool ClosePopUpWindow(bool bClose = true, bool bCloseAfterHide = true)
    {
        if (m_popUpWindow != null)
        {
            if (m_popUpWindow.GetType() == typeof(UIMessageBox))
                MapGlobal.Blur(false);

            // Captures the closing window so the hide callback does not read m_popUpWindow, which
            // the base close below may change.
            UIWindow closingWindow = m_popUpWindow;
            m_popUpWindow.SetHideWindowCallback(() =>
            {
                if (FtueManager.Instance != null && FtueManager.Instance.HasFtue())
                {
                    List<FtueItem> ftueitems = FtueManager.Instance.CurrentFtue.GetWindowFtue(closingWindow.prefabName, FtueType.MsgBox_Close);
                    if (ftueitems.Count > 0)
                    {
                        FtueManager.Instance.ChangeUIParent(true);
                        UIFTUENew FTUEwindow = UIWindowManager.Singleton.GetUIWindow<UIFTUENew>();
                        FTUEwindow.LoadFtueData(ftueitems);
                        FTUEwindow.ShowFTUE();
                    }
                }
            });

            CameraEffectManager.Singleton.BlurGameArea(false, false, false);
            if (SingletonClass<HudManager>.Instance != null)
            {
                // HUD restoration depends on the app flow. The map shows its items only when no
                // sub window remains, the challenge, main-menu and riddle screens hide everything,
                // and any other flow shows only the main menu.
                if (GlobalVars.CurAppFlow == TAppFlow.Map)
                {
                    if (SubWindowCount == 0)
                    {
                        SingletonClass<HudManager>.Instance.ShowMapItems();
                    }
                }
                else if (GlobalVars.CurAppFlow == TAppFlow.ChallengeScreen)
                {
                    SingletonClass<HudManager>.Instance.HideAllItem();
                }
                else if (GlobalVars.CurAppFlow == TAppFlow.MainMenu)
                {
                    SingletonClass<HudManager>.Instance.HideAllItem();
                }
                else if (GlobalVars.CurAppFlow == TAppFlow.RiddleScreen)
                {
                    SingletonClass<HudManager>.Instance.HideAllItem();
                }
                else
                {
                    SingletonClass<HudManager>.Instance.JustShowMainMenu();
                }
            }
        }
        // The caller's bCloseAfterHide is not passed on; false is always used.
        bool result = base.ClosePopUpWindow(bClose, false);
        if (this.SubWindowCount == 0)
        {
            MapGlobal.MapEnable = true;
        }
        // The closing sound plays even when there was no popup to close.
        Util.PlaySound("27UIOut");

        return result;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        Instance = this;
        LoginState.Instance = this;

        // If no object has this name, the field stays null, and Update and DoDeInitState skip
        // removal.
        m_loadingPanel = GameObject.Find("LoadingPanel");
    }

    public override void DoInitState()
    {
        base.DoInitState();

        #region ftue
        if (FtueManager.Instance != null)
        {
            FtueManager.Instance.LoadStageFtue(FtueType.Map);
        }
        #endregion

        // Records the ShowLogin starter step, which OnBackKey checks before sending its analytics
        // event.
        GlobalVars.InvokeStarterStep(StarterStep.ShowLogin);

        CameraEffectManager.Singleton.EndBlurRapid();

        CapsConfig.Instance.GameSpeed = 1;

        m_bFocus = false;

        // Achievements are refreshed only once the player is past the first stage.
        if (ArchivementManager.Instance != null && LocalUser.Current.StageAvailableCount > 1)
        {
            ArchivementManager.Instance.RefreshArchivement();
        }

        // A pending finish callback takes precedence over the post-game messages and is cleared so
        // it runs only once.
        if (GameUtil.GameFinishCallBack != null)
        {
            GameUtil.GameFinishCallBack.Invoke();
            GameUtil.GameFinishCallBack = null;
        }
        else if (backFromGame)
        {
            if (LocalUser.Current.FinishedStageCount > CapsConfig.TotalStageCount)
            {
                UIMessageBox.Show(Localization.Get("MissionComplete"), false, null, Localization.Get("MissionCompleteTitle"));
            }
            else if (SingletonClass<CastleMissionManager>.Singleton.CurrentChapter == 1)
            {
                // In chapter 1, the mission window opens at most once, as soon as the star count
                // meets any current mission's requirement.
                int star = SingletonClass<UserData>.Singleton.Star;
                var missions = SingletonClass<CastleMissionManager>.Singleton.CurrentMissions;
                for (int i = 0; i < missions.Length; i++)
                {
                    if (star >= missions[i].star)
                    {
                        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIMission>());
                        break;
                    }
                }
            }
        }
        backFromGame = false;


        MapGlobal.SetMapTouchParam();
    }

    public override void Update()
    {
        base.Update();
        if (m_loadingPanel != null)
        {
            // The counter keeps rising after 4 until the delayed destroy clears the panel, so
            // removal starts only once.
            m_updateCount++;
            if (m_updateCount == 4)
            {
                RemoveLoadingPanel();
            }
        }
        CheckPopUpWindow();
    }

    public override void DoDeInitState()
    {
        base.DoDeInitState();
        // Leaving the state before the fourth frame still removes the panel.
        if (m_loadingPanel != null)
        {
            RemoveLoadingPanel();
        }
    }

    protected override void RemoveLoadingPanel()
    {
        // Needs a TweenAlpha on the panel. The object is destroyed one second after the fade
        // starts, and the application's loading references are cleared with it.
        m_loadingPanel.GetComponent<TweenAlpha>().PlayForward();

        Timer.AddDelayFunc(1f, () =>
        {
            GameObject.Destroy(m_loadingPanel);
            Match3Application.Singleton.m_loadingHead = null;
            Match3Application.Singleton.m_loadingBar = null;
            Resources.UnloadUnusedAssets();
            m_loadingPanel = null;
        });
    }
    public override void OnBackKey()
    {

        base.OnBackKey();

        if (GlobalVars.IsLoading)
            return;

        if (!Match3Application.Singleton.LoadingFinished)
            return;

        if (GlobalVars.LockBackButton)
            return;

        // The download-progress popup cannot be dismissed with back.
        if (m_popUpWindow != null && m_popUpWindow.prefabName.Contains("UIDownloadProgress"))
            return;

        // Back first tries to close a popup; only when nothing closes does it save DB and call
        // SDKExit.
        if (!ClosePopUpWindow())
        {
            DB.Save();
            GlobalVars.Ads.SDKExit();
            if(GlobalVars.m_curStarterStep == StarterStep.ShowLogin && GameEnviroment.Instance.EnableGA)
            {
                // The step value plus one is padded to three digits, so step 4 gives
                // "Starter_005_ClickBack".
                string designEvent = string.Format("Starter_{0:D3}_{1}", (int)GlobalVars.m_curStarterStep + 1, "ClickBack");
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(designEvent);
            }
        }
    }

    public override void PopNoMoreHeart()
    {

    }

    #endregion

    #region supporting functions

    public void GotoGame()
    {
        // The actual transition runs only in the loading screen's callback.
        UILoadingGame.ShowLoading(() =>
        {
            _GotoGame();
        });
    }

    private void _GotoGame()
    {
        // Popups, feedback and the map are torn down before the Map scene is unloaded and the
        // state changes to Game.
        GlobalVars.CurAppFlow = TAppFlow.GameMode_Normal;
        SingletonClass<HudManager>.Instance.HideAllItem();
        Instance.CloseAllPopUpWindow();
        SingletonClass<FeedbackManager>.Singleton.DestroyCurrent();
        MapGlobal.UnloadMap();
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Map");
        CastleApplication.Singleton.ChangeState((int)StateEnum.Game);
    }

    float LastCheckPopTime = 0;
    /// <summary>
    /// Once set, the daily reward check never runs again for this instance.
    /// </summary>
    bool m_isPopedDailyReward = false;

    void CheckPopUpWindow()
    {
        // The one-second throttle timestamp is updated only after every guard passes, so a blocked
        // pass is retried on the next frame.
        if (FtueManager.Instance != null && FtueManager.Instance.HasFtue())
            return;

        if (LoginState.Instance.GetPopUpWindow() != null)
            return;

        if (Timer.GetSysTimeSinceStartUp() - LastCheckPopTime < 1) return;

        if (!string.IsNullOrEmpty(SingletonClass<StoryManager>.Singleton.CurrentStory))
            return;

        CheckDailyRewardPop();

        LastCheckPopTime = Timer.GetSysTimeSinceStartUp();

        // At most one queued map window is popped per pass.
        if (GlobalVars.InMapNeedPopWindowQueue.Count > 0)
        {
            PopUpWindow(GlobalVars.InMapNeedPopWindowQueue.Dequeue());
        }

    }

    private bool CheckDailyRewardPop()
    {
        if (m_isPopedDailyReward)
            return false;
        // The check waits for a successful cloud login unless the game is offline, for enough
        // unlocked stages, and for the map to exist.
        if (!GameEnviroment.Instance.OffLineMode && CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess)
            return false;
        if (LocalUser.Current.StageAvailableCount < CapsConfig.Instance.OpenDailyRewardsStageNum)
            return false;
        if (MapGlobal.Instance == null)
            return false;

        int rewardIndex;
        bool result = LocalUser.Current.CanGetDailyReward(out rewardIndex);
        if (result)
        {
            GlobalVars.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIDailyRewards>());
            m_isPopedDailyReward = true;
        }
        // The flag is set whether or not a reward was available, so the check happens only once
        // after the guards pass.
        m_isPopedDailyReward = true;
        return result;
    }

    #endregion
}
