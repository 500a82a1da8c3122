using System;
using System.Collections.Generic;
using UnityEngine;

// Global state of the running game: flow, stage, flags, settings, cameras and the ad adapter.
public static class GlobalVars
{
    public static IAdsAdapter Ads;

    public static TAppFlow CurAppFlow;
    public static int CurStageNum;
    public static StageData CurStageData;
    public static int JumpStageNum;
    public static bool JumpStageNow;
    public static int ABTest;

    public static bool InitFinished;
    public static bool IsLoading;
    public static bool LockBackButton;
    public static int NeedPlayArearTip;
    public static bool DeveloperMode;
    public static bool UseFTUE;
    public static bool LowMemMode;
    public static bool ShutDownSocialConnecting;
    public static bool UseMusic = true;
    public static bool UseSFX = true;
    public static PurchasedItem UsingItem = PurchasedItem.None;

    public static StarterStep m_curStarterStep;

    // Windows the map opens one by one once nothing else is up (LoginStateImpl.CheckPopUpWindow).
    public static Queue<UIWindow> InMapNeedPopWindowQueue = new Queue<UIWindow>();

    public static GameObject cameraGame;
    public static GameObject cameraMap;
    public static GameObject cameraUI;

    // The clock at the launch; from there the time moves with the engine's (Time.realtimeSinceStartup), as on a device.
    private static readonly DateTime m_launchTime = DateTime.Now.AddSeconds(-Time.realtimeSinceStartup);

    // There is no time server: the device clock stands in for it.
    public static DateTime ServerTime
    {
        get { return TimeNow; }
    }

    public static DateTime TimeNow
    {
        get { return m_launchTime.AddSeconds(Time.realtimeSinceStartup); }
    }

    public static DateTime TimeUtcNow
    {
        get { return TimeNow.ToUniversalTime(); }
    }

    public static void SetPopWindowInMap(UIWindow window)
    {
        InMapNeedPopWindowQueue.Enqueue(window);
    }

    // The new-player funnel only moves forward; each step reached is reported once.
    public static void InvokeStarterStep(StarterStep step)
    {
        if (step <= m_curStarterStep)
        {
            return;
        }
        m_curStarterStep = step;
        if (GameEnviroment.Instance.EnableGA)
        {
            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(string.Format("Starter_{0:D3}_{1}", (int)step + 1, step));
        }
    }

    // Stamps Ads.LastTime with the time an interstitial was shown.
    public static void RefreshADInterval()
    {
        Ads.LastTime = Timer.GetSysTimeSinceStartUp();
    }
}
