using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;

/// <summary>
/// Statistics of one level: the time the board last settled, and the GameAnalytics progression
/// events of the current stage.
/// </summary>
public class GameStat
{
    public float dropEndTime;

    public static void GALevelProgressEvent(GAProgressionStatus status)
    {
        GA_Wrapper.AddProgressionEvent(status, "Stage" + GlobalVars.CurStageNum);
    }
}
