/*
 * Shows the popup for a player who has run out of stars, with the map blurred while it is visible.
 * Its play button either announces that no stages remain or jumps to the highest unlocked stage
 * and opens that stage's info window.
 */
using UnityEngine;

public class UINoMoreStar : UIWindow
{
    public UINoMoreStar()
    { 
    
    }

    #region UI-LifeTime

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", OnBackKey);
        AddChildComponentMouseClick("PlayBtn", OnPlay);
    }

    public override void OnShow()
    {
        base.OnShow();
        MapGlobal.Blur(true);
    }

    public override void OnHide()
    {
        base.OnHide();
        MapGlobal.Blur(false);
    }

    void OnPlay()
    {
        // A count above the stage total leaves no stage to offer. For example, with 100 stages, an
        // available count of 101 shows the coming-soon message, while a count of 40 selects stage
        // 40.
        if (LocalUser.Current.StageAvailableCount > CapsConfig.TotalStageCount)
        {
            CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
            UIMessageBoxConfirm.Show(Localization.Get("MissionComplete"),
                null, null, Localization.Get("Comming_Soon"));
        }
        else
        {
            HudManager.Instance.HideAllItem();
            LocalUser.Current.CurStageNum = LocalUser.Current.StageAvailableCount;
            // The chosen stage number is copied into both the user record and GlobalVars before
            // UIStageInfo opens, so both hold the same stage.
            GlobalVars.CurStageNum = LocalUser.Current.CurStageNum;
            UIStageInfo.Show();
        }
    }

    #endregion
}
