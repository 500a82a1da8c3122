/*
 * Shows a single dialog line together with an optional story picture. SetInfo configures both this
 * window and the shared UIDialogBase window. OnShow then opens the base window and registers
 * OnClose, which hides both windows once the base finishes.
 */
using UnityEngine;

public class UIDialog : UIDialogScale
{
	private UIDialogBase m_uiBase;
	private UITexture m_image;

    public override void OnCreate()
    {
		base.OnCreate();
        m_image = GetChildComponent<UITexture>("Image");
    }

    public override void OnShow()
    {
        base.OnShow();
		m_uiBase.ShowWindow();
		m_uiBase.closeWinAction = OnClose;
    }

    public override void OnBackKey()
    {
    }

	private void OnClose()
	{
		m_uiBase.HideWindow(true);
		HideWindow(true);
	}

    /// <summary>
    /// Must run before the window is shown, because OnShow uses m_uiBase.
    /// </summary>
    public static UIDialog SetInfo(UIDialogBase.DialogInfo info, string storyImage)
    {
        UIDialog ret = UIWindowManager.Singleton.GetUIWindow<UIDialog>();
        ret.m_uiBase = UIDialogBase.SetInfo(info);
        ret.SetStoryImage(storyImage);
        return ret;
	}

    private void SetStoryImage(string storyImage)
    {
        // A null or empty name hides the picture. Otherwise the texture is loaded from Resources
        // under "Image/".
        if (string.IsNullOrEmpty(storyImage))
        {
            m_image.gameObject.SetActive(false);
        }
        else
        {
            m_image.gameObject.SetActive(true);
            m_image.mainTexture = Resources.Load<Texture>("Image/" + storyImage);
        }
    }
}
