/*
 * Runs the in-game state: popups, lifecycle hooks and the return to the map. Every popup pauses
 * GameLogic, and closing one resumes it, except for UIStageInfo. Message boxes also blur the game
 * area while open. FTUE hints are attached as callbacks that run after a window shows
 * (MsgBox_Open) or hides (MsgBox_Close). OnCreate builds the game area and logic, DoInitState
 * resets them each entry, Update and FixedUpdate forward to GameLogic, and DoDeInitState clears
 * the game. BackToMap switches to the Login state and loads the Map scene additively.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStateImpl : GameState {
    /// <summary>
    /// Only challenge mode asks for confirmation. Riddle and normal modes open UIQuitGame, and any
    /// other flow does nothing.
    /// </summary>
    public override void PopUpQuitGameUI(bool confirm = true) {
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge) {
            if (confirm) {
                UIMessageBox.MessageMode = UIMessageBox.ButtonMode.LeftOk_RightCancle;
                // The Back callback only closes the box. The Quit callback closes it first, which
                // resumes the game, and then quits the challenge with data submission.
                UIMessageBox.ShowConfirm(Localization.Get("UIChallengeQuitAlert"), true, () => {
                    // back to pre dialog => close box
                    ClosePopUpWindow(true, true);
                }, () => {
                    // finish message action
                    ClosePopUpWindow(true, true);
                    QuitChallenge(true);
                    // finish message action over
                }, Localization.Get("BackBtn"), Localization.Get("QuitBtn"), "UIMessageTitle");
            }
            else {
                QuitChallenge(false);
            }
        }
        else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle) {
            PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIQuitGame>());
        }
        else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal) {
            PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIQuitGame>());
        }
    }

    protected override void QuitChallenge(bool submitData = true) {
    }

    public override void QuitGame() {




    }

    public override void PopUpGameEndUI() {
        PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIGameEnd>());
    }


    public override void PopUpGameEndSpecialUI() {

    }
    public override void PopUpRetryUI(bool bShowReduceHeart) {
        HardStage hardStage = CapsConfig.GetHardStage(GlobalVars.CurStageNum);
        if (LocalUser.Current.StageAvailableCount == GlobalVars.CurStageNum && LocalUser.Current.FinishedStageCount < GlobalVars.CurStageNum && hardStage != null && GameLogic.Singleton.GetFailReason() == GameLogic.FailReason.NoReason) {
        }
    }


    public override void PopUpChallengeStageUI(bool refresh = true) {
    }
    public override void PopUpGetItemUI() {
    }
    /// <summary>
    /// Opens the store on its coin tab as a sub-window rather than through PopUpWindow, so the
    /// pause and sound steps below are not applied.
    /// </summary>
    public override void PopUpStoreUI() {
        UIStore uiWindow = UIWindowManager.Singleton.GetUIWindow<UIStore>();
        uiWindow.SetTab(UIStore.StoreTab.COIN);
        PopUpSubWindow(uiWindow);
    }
    public override void PopUpStageInfo() {
    }
    public override void PopNoMoreHeart() {
    }
    /// <summary>
    /// Shows a UIFTUEMask only when the current FTUE has a pop-window entry for this prefab. The
    /// show callback then loads any MsgBox_Open hints into UIFTUENew and hides the mask once that
    /// window shows.
    /// </summary>
    public override void PopUpWindow(UIWindow pWindow) {

        UIWindow ftuemask = null;



        if (FtueManager.Instance != null && FtueManager.Instance.CurrentFtue != null && FtueManager.Instance.CurrentFtue.HasPopWindowFtue(pWindow.prefabName)) {
            ftuemask = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIFTUEMask", UIWindowManager.Anchor.Center, false, true);
            ftuemask.ShowWindow();
        }
        pWindow.SetShowWindowCallback(() => {
            if (FtueManager.Instance != null && FtueManager.Instance.HasFtue()) {
                List<FtueItem> hints = FtueManager.Instance.CurrentFtue.GetWindowFtue(pWindow.prefabName, FtueType.MsgBox_Open);
                if (hints.Count > 0) {
                    FtueManager.Instance.ChangeUIParent(true);
                    UIFTUENew ftueWindow = UIWindowManager.Singleton.GetUIWindow<UIFTUENew>();
                    ftueWindow.LoadFtueData(hints);
                    ftueWindow.SetShowWindowCallback(() => {
                        ftuemask.HideWindow(true);
                    });
                    ftueWindow.ShowFTUE(null);
                }
            }
        });
        // The base call comes before the pause, so every window opened here pauses the game. The
        // blur is added only for UIMessageBox.
        base.PopUpWindow(pWindow);
        Util.PlaySound("26UIIn");
        GameLogic.Singleton.PauseGame();
        if (pWindow.GetType() == typeof(UIMessageBox)) {
            CameraEffectManager.Singleton.BlurGameArea(true, false, false);
        }
    }
    /// <summary>
    /// Undoes PopUpWindow's side effects based on the window's runtime type, then attaches a hide
    /// callback that shows MsgBox_Close hints.
    /// </summary>
    public override bool ClosePopUpWindow(bool bClose = true, bool bCloseAfterHide = true) {

        if (m_popUpWindow != null) {
            System.Type type = m_popUpWindow.GetType();
            if (type != typeof(UIStageInfo)) {
                GameLogic.Singleton.ResumeGame();
            }
            if (type == typeof(UIMessageBox)) {
                CameraEffectManager.Singleton.BlurGameArea(false, false, false);
            }

            // The callback captures this local rather than the field, so it still refers to the
            // window being closed if the field is reassigned before the callback runs.
            UIWindow closingWindow = m_popUpWindow;
            m_popUpWindow.SetHideWindowCallback(() => {
                if (FtueManager.Instance != null && FtueManager.Instance.HasFtue()) {
                    List<FtueItem> hints = FtueManager.Instance.CurrentFtue.GetWindowFtue(closingWindow.prefabName, FtueType.MsgBox_Close);
                    if (hints.Count > 0) {
                        FtueManager.Instance.ChangeUIParent(false);
                        UIFTUENew ftueWindow = UIWindowManager.Singleton.GetUIWindow<UIFTUENew>();
                        ftueWindow.LoadFtueData(hints);
                        ftueWindow.ShowFTUE(null);


                    }
                }
            });
        }
        Util.PlaySound("27UIOut");
        // The base call always receives false for bCloseAfterHide, whatever the caller passed.
        return base.ClosePopUpWindow(bClose, false);
    }

    /// <summary>
    /// The GameLogic created here is not stored; the other methods reach game logic through
    /// GameLogic.Singleton.
    /// </summary>
    public override void OnCreate() {
        base.OnCreate();
        Instance = this;
        GameArea = Match3Application.Singleton.LoadGameArea();
        new GameLogic();
    }

    /// <summary>
    /// FTUE data is loaded before GameLogic.Init(-1). Each entry also resets game speed to 1,
    /// clears the blur, hides the cloud-connect window, shows the game area and disables map touch.
    /// </summary>
    public override void DoInitState() {
        base.DoInitState();
        if (FtueManager.Instance != null) {
            FtueManager.Instance.InitFtue();
            FtueManager.Instance.LoadStageFtue(FtueType.Game);
        }

        GameLogic.Singleton.Init(-1);
        m_bGameLogicStarted = false;
        UIWindowManager.Singleton.GetUIWindow<UIGameBackground>().ShowGameBackground();
        CameraEffectManager.Singleton.EndBlurRapid();
        CapsConfig.Instance.GameSpeed = 1f;
        UIWindowManager.Singleton.GetUIWindow<UICloudConnect>().HideWindow(true);
        GameArea.SetActive(true);
        MapGlobal.DisableMapTouchParam();
    }

    /// <summary>
    /// Public data is refreshed only when NeedMoveHeadToNextStage is 0. JumpStageNum is reset to 0
    /// on every exit.
    /// </summary>
    public override void DoDeInitState() {
        base.DoDeInitState();


        GameLogic.Singleton.ClearGame();
        if (LocalUser.Current.NeedMoveHeadToNextStage == 0) {
            CloudLoginManager.Instance.RefreshMyPublicData();
        }
        GlobalVars.JumpStageNum = 0;
        UIWindowManager.Singleton.GetUIWindow<UIGameBackground>().HideWindow(false);
        GameArea.SetActive(false);

    }

    public override void Update() {
        base.Update();
        GameLogic.Singleton.Update();
    }
    public override void FixedUpdate() {
        base.FixedUpdate();
        GameLogic.Singleton.FixedUpdate();
    }
    /// <summary>
    /// The guards are checked in order: loading, a locked back button, NeedPlayArearTip == 1 and a
    /// visible FTUE window each swallow the key. An open main menu quits. Otherwise the open popup
    /// gets the key, and if there is none the game menu does.
    /// </summary>
    public override void OnBackKey() {
        base.OnBackKey();
        if (GlobalVars.IsLoading)
            return;
        if (GlobalVars.LockBackButton)
            return;
        if (GlobalVars.NeedPlayArearTip == 1) {
            return;
        }
        if (UIWindowManager.Singleton.IsVisible<UIFTUENew>()) {
            return;
        }

        if (HudManager.Instance.m_bShowMainMenu) {
            HudManager.Instance.OnQuitClicked();
            return;
        }
        if (m_popUpWindow != null) {
            m_popUpWindow.OnBackKey();
        }
        else {
            UIWindowManager.Singleton.GetUIWindow<UIGameMenu>().OnBackKey();
        }
    }

    /// <summary>
    /// The return runs inside the loading screen's callback, not immediately.
    /// </summary>
    public override void BackToMap() {
        UILoadingGame.ShowLoading(() => {
            _BackToMap();
        });
    }

    /// <summary>
    /// The state change is deferred to the next frame, while the Map scene is loaded additively
    /// now. A StageAvailableCount of exactly 2 fires the SawMap starter step.
    /// </summary>
    void _BackToMap() {
        if (UIWindowManager.Singleton.IsVisible<UIFailedAnim>())
            UIWindowManager.Singleton.GetUIWindow<UIFailedAnim>().HideWindow(true);
        if (LocalUser.Current.StageAvailableCount == 2)
            GlobalVars.InvokeStarterStep(StarterStep.SawMap);
        LoginStateImpl.Instance.backFromGame = true;
        GlobalVars.CurAppFlow = TAppFlow.Map;
        CastleFlyEffectManager.Singleton.RemoveAll();
        BaseApplication.BaseSingleton.ChangeStateNextFrame((int)StateEnum.Login);
        HudManager.Instance.ShowMapItems();
        SceneManager.LoadScene("Map", LoadSceneMode.Additive);
    }
}
