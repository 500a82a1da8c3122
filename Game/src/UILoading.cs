using System;

// The full-screen cover shown while the game switches to the map (or quits).
public class UILoading : UIWindow
{
    // Covers the screen, then runs onCovered.
    public static void ShowLoading(Action onCovered)
    {
        UILoading window = UIWindowManager.Singleton.GetUIWindow<UILoading>();
        window.SetShowWindowCallback(onCovered);
        window.ShowWindow();
    }

    // Uncovers the screen, then runs onHidden.
    public static void HideLoading(Action onHidden)
    {
        UILoading window = UIWindowManager.Singleton.GetUIWindow<UILoading>();
        window.SetHideWindowCallback(onHidden);
        window.HideWindow();
    }
}
