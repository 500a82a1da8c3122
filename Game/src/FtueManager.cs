using System;
using System.Collections.Generic;

// Holds the tutorial of the current stage (GlobalVars.CurStageNum; 10001-10003 are map tutorials), read from
// Config/Ftue; a stage without one leaves CurrentFtue null and HasFtue false.
public class FtueManager
{
    // One stage's tutorial: the hints shown as given windows open or close.
    public class StageFtue
    {
        public TFtueType ftueType;
        public List<FtueItem> Items = new List<FtueItem>();

        public bool HasPopWindowFtue(string prefabName)
        {
            return Items.Exists(item => item.WindowName == prefabName);
        }

        public List<FtueItem> GetWindowFtue(string prefabName, FtueType phase)
        {
            return Items.FindAll(item => item.WindowName == prefabName && item.Phase == phase);
        }
    }

    public static FtueManager Instance { get; private set; }

    public StageFtue CurrentFtue { get; private set; }

    public FtueManager()
    {
        Instance = this;
    }

    // Loading waits for the tutorials; a stage reads its own as it loads it, so they are ready once the manager exists.
    public static bool IsLoadingFinished()
    {
        return Instance != null;
    }

    // The hints are language dependent: drop the loaded one after a language change.
    public static void SetNeedReload()
    {
        Instance.CurrentFtue = null;
    }

    public bool HasFtue()
    {
        return CurrentFtue != null;
    }

    public void InitFtue()
    {
        CurrentFtue = null;
    }

    public void LoadStageFtue(FtueType type)
    {
        StageFtue ftue = new StageFtue();
        CapsConfig.LoadConfigFile("Ftue", values =>
        {
            if (int.Parse(values[0]) == GlobalVars.CurStageNum && (FtueType)Enum.Parse(typeof(FtueType), values[1]) == type)
            {
                ftue.ftueType = (TFtueType)Enum.Parse(typeof(TFtueType), values[2]);
                ftue.Items.Add(new FtueItem { WindowName = values[3], Phase = (FtueType)Enum.Parse(typeof(FtueType), values[4]), Dialog = values[5] });
            }
        });
        CurrentFtue = ftue.Items.Count > 0 ? ftue : null;
    }

    public void ClearFtue()
    {
        CurrentFtue = null;
    }

    // Puts the hint window over the UI (true) or over the board (false).
    public void ChangeUIParent(bool onUI)
    {
        UIWindowManager manager = UIWindowManager.Singleton;
        UnityEngine.GameObject[] anchors = onUI ? manager.UIAnchorObject : manager.GameAnchorObject;
        manager.GetUIWindow<UIFTUENew>().mUIObject.transform.parent = anchors[(int)UIWindowManager.Anchor.Center].transform;
    }
}
