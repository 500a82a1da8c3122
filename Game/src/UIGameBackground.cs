/*
 * Draws a full-screen background texture on the game camera, with a color tween for darkening and
 * a scale tween for zooming. Refresh runs on every show: it resizes the texture to the
 * application's width and height and rewinds both tweens to their start. Scale then plays the zoom
 * at most once per Refresh, guarded by m_isScale. ShowDark and ShowLight run the color tween
 * forward or backward.
 */
using UnityEngine;

public class UIGameBackground : UIWindow
{
    private UITexture m_bg;
    private TweenColor m_dark;
    private TweenScale m_scale;

    /// <summary>
    /// Set by Refresh and cleared by Scale, so repeated Scale calls cannot restart the zoom before
    /// the next Refresh.
    /// </summary>
    private bool m_isScale;

    public UIGameBackground()
        :base("UIGameBackground")
    { }

    public override UIWindow.WindowCamera GetDefaultCamera()
    {
        return UIWindow.WindowCamera.GameCamera;
    }

    public override void OnCreate()
    {
        base.OnCreate();

        m_bg = GetChildComponent<UITexture>("Background");
        m_dark = m_bg.GetComponent<TweenColor>();
        m_scale = m_bg.GetComponent<TweenScale>();
    }

    public override void OnShow()
    {
        base.OnShow();

        Refresh();
    }

    public void Refresh()
    {
        // The start scale and start color are applied by hand because both tweens are disabled
        // after being reset.
        m_bg.transform.localScale = m_scale.from;
        m_bg.width = CastleApplication.Singleton.Width;
        m_bg.height = CastleApplication.Singleton.Height;
        m_dark.ResetToBeginning();
        m_dark.enabled = false;
        m_bg.color = m_dark.from;
        m_isScale = true;
        m_scale.enabled = false;
    }

    public void Scale()
    {
        if (m_isScale)
        {
            m_scale.enabled = true;
            m_scale.ResetToBeginning();
            m_scale.PlayForward();
            m_isScale = false;
        }
    }

	public void ShowGameBackground()
	{
		ShowWindow();
	}
	
    public void ShowDark()
    {
        m_dark.PlayForward();
    }

    public void ShowLight()
    {
        m_dark.PlayReverse();
    }
}
