/*
 * Countdown window for a building group that is being unlocked. SetInfo binds a building to the
 * shared window and fills in the speed-up price from the current mission that matches the group's
 * unlock mission. Show then pops the window up at once, while ShowInStoryFinish only marks it so
 * IsPopStoryFinish can pop it later. OnUpdate shows the remaining time and closes the popup at
 * zero. A successful speed-up finishes the mission and closes it. Statue buildings are also tied
 * to the map tutorial.
 */
using UnityEngine;

public class UIBuildingUncount : UIWindow
{

    UILabel m_coinNum;
    UILabel m_time;
    Transform m_speedUpTxt;
    Transform m_freeTxt;
    Building m_building;
	public override void OnCreate()
	{
		base.OnCreate();
        m_coinNum = GetChildComponent<UILabel>("PlusStepCoinTxt");
        m_time = GetChildComponent<UILabel>("Time");
        AddChildComponentMouseClick("CloseBtn", OnBackKey);
        UIButton btnSpeedUp = AddButtonClick("SpeedUpBtn", OnSpeedUpBtn);
        m_speedUpTxt = btnSpeedUp.transform.FindChild("SpeedUpTxt");
        m_freeTxt = btnSpeedUp.transform.FindChild("FreeTxt");
    }

    /// <summary>
    /// Static, so a pending story-finish popup stays pending until IsPopStoryFinish uses it up.
    /// </summary>
    static bool showInStoryFinish = false;

    public override void OnHide()
    {
        base.OnHide();
        // Hiding a statue's window also clears the tutorial and hides the tutorial window.
        if (m_building != null && m_building.buildingGroup == EBuildingGroup.Statue)
        {
            FtueManager.Instance.ClearFtue();
            UIFTUENew ftue = UIWindowManager.Singleton.GetUIWindow<UIFTUENew>();
            ftue.HideWindow(true);
        }
    }

    public static void ShowInStoryFinish(Building building)
    {
        SetInfo(building);
        showInStoryFinish = true;
        // For statues, the tutorial is cleared and the map tutorial is loaded after the current
        // stage is set.
        if (building.buildingGroup == EBuildingGroup.Statue)
        {
            FtueManager.Instance.ClearFtue();
            GlobalVars.CurStageNum = 10001;
            FtueManager.Instance.LoadStageFtue(FtueType.Map);
        }
    }
    
    public static void Show(Building building)
    {
        UIBuildingUncount window = SetInfo(building);
        LoginState.Instance.PopUpWindow(window);
    }
    
    public static bool IsPopStoryFinish()
    {
        if (showInStoryFinish)
        {
            LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIBuildingUncount>());
            // Clearing the flag means the window pops at most once per ShowInStoryFinish call.
            showInStoryFinish = false;
            return true;
        }
        return false;
    }

    public static UIBuildingUncount SetInfo(Building building)
    {
        UIBuildingUncount window = UIWindowManager.Singleton.GetUIWindow<UIBuildingUncount>();
        window.m_building = building;
        BuildingManager.UnlockingBuildingGroup unlockData = SingletonClass<BuildingManager>.Singleton.GetUnlockingBuildingGroup(building.buildingGroup);
        // If no current mission matches, the labels keep whatever values they had before.
        for (int i = 0; i < SingletonClass<CastleMissionManager>.Singleton.CurrentMissions.Length; i++)
        {
            CastleMissionManager.Mission mission = SingletonClass<CastleMissionManager>.Singleton.CurrentMissions[i];
            if (unlockData.missionId == mission.id)
            {
                window.m_coinNum.text = mission.clearCDGold.ToString();
                // A price of zero shows the free text instead of the speed-up text. For example, 0
                // gold shows free, and 30 gold shows speed-up with 30.
                window.m_speedUpTxt.gameObject.SetActive(mission.clearCDGold != 0);
                window.m_freeTxt.gameObject.SetActive(mission.clearCDGold == 0);
                break;
            }
        }
        return window;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_building == null)
        {
            return;
        }
        int time = SingletonClass<BuildingManager>.Singleton.GetUnlokingRestTime(m_building.buildingGroup);
        m_time.text = Util.GetTimeStrHMS(time);
        // Closes itself once the remaining time is zero or less; this is checked on every update.
        if (time <= 0)
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
        }
    }
    void OnSpeedUpBtn()
    {
        if (m_building.FinishMissionAndUnlockBuilding())
        {
            // Cleared after closing, whose hide still needs it for the statue tutorial, so that
            // OnUpdate stops polling the group.
            LoginState.Instance.ClosePopUpWindow(true, false);
            m_building = null;
        }
        else
        {
            // On failure the window stays open and only a button sound plays.
            Util.PlaySound("Button");
        }
    }
}
