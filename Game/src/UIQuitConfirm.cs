/*
 * Asks the player to confirm quitting the application, with the map blurred while the popup is
 * visible. Confirm shows a loading screen and quits from its completion callback; Cancel only
 * closes the popup.
 */
using UnityEngine;

public class UIQuitConfirm : UIWindow
{
    public UIQuitConfirm()
    {
    }

    #region UI-LifeTime

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("ConfirmBtn", delegate()
            {
                UILoading.ShowLoading(delegate()
                    {
                        // Quit runs only when the loading screen invokes this callback, not at the
                        // moment the button is clicked.
                        Application.Quit();
                   });
            }
        );

        AddChildComponentMouseClick("CancelBtn", delegate()
            {
                BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
            }
        );
    }

    public override void OnCloseWindow()
    {
        base.OnCloseWindow();
       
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

    #endregion

}
