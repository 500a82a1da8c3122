/*
 * Shows CloudLoginManager's new-progress message. Dismissing it confirms the new progress and
 * refreshes the mission UI.
 */
using UnityEngine;

public class UIDownloadProgress : UIWindow
{
	private UILabel m_msg;

	public override void OnCreate()
	{
		base.OnCreate();
		AddChildComponentMouseClick("OKBtn", OnBackKey);
		m_msg = GetChildComponent<UILabel>("MessageLabel");
	}

	public override void OnShow()
	{
		base.OnShow();
		m_msg.text = CloudLoginManager.Instance.GetNewProgressMsg;
	}

	/// <summary>
	/// The OK button and the back key both come here. The popup closes before UICloudConnect
	/// confirms the progress.
	/// </summary>
	public override void OnBackKey()
	{
		CastleApplication.Singleton.mCurGameState.ClosePopUpWindow(true, false);
		UIWindowManager.Singleton.GetUIWindow<UICloudConnect>().ConfirmNewProgress();
		RefreshUI();
	}


    /// <summary>
    /// Refreshes UIMission only if that window already exists, without creating it.
    /// </summary>
    public static void RefreshUI()
    {
        UIMission ui = UIWindowManager.Singleton.GetUIWindowIfExist<UIMission>();
        if (ui != null)
        {
            ui.RefreshUI();
        }
    }
}
