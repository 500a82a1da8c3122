using System;
using UnityEngine;

// The match-3 application: scene cameras, the saved player, the board root and the per-frame effect managers.
public abstract class Match3Application : BaseApplication
{
    public static Match3Application Singleton { get; private set; }

    public GameObject ClipRoot;
    public GameObject m_loadingHead;
    public GameObject m_loadingBar;

    private GameObject m_gameArea;

    public bool LoadingFinished
    {
        get { return m_bLoadingFinished; }
    }

    protected Match3Application()
    {
        Singleton = this;
    }

    public override void Init()
    {
        base.Init();
        GlobalVars.cameraGame = GameObject.Find("NGUIRootGameArea/Camera");
        GlobalVars.cameraMap = GameObject.FindGameObjectWithTag("MainCamera");
        GlobalVars.cameraUI = GameObject.Find("NGUIRootUI/CameraUI");
        new CameraEffectManager();

        GameEnviroment.Instance.CurLanguage = (Language)Enum.Parse(typeof(Language), Localization.language);

        LoadSavedUser();
        ConfigOperator config = new ConfigOperator("Config/CustomConfig");
        config.Read();
        CustomConfig.Init(config);
        GameEnviroment.Instance.RateUrl = config.GetStringValue("RateUrl");
        Initor.InitPetScoreColor();
        Initor.InitPayment();
        // StatisticsData.Init sizes its riddle lists from RiddleManager.
        new RiddleManager();
        LocalUser.Current.InitStatisticsData(DB.GetString("GameStatistics"));
        LocalUser.Current.GameStatistics.Init();
        // The cloud sign-in starts with the game: the manager signs in on its first frame.
        CloudLoginManager cloud = CloudLoginManager.Instance;
    }

    // Reads back what the game saves but never loads itself.
    private static void LoadSavedUser()
    {
        LocalUser user = LocalUser.Current;
        if (DB.HasKey("StageAvailableCount"))
        {
            user.StageAvailableCount = DB.GetInt("StageAvailableCount");
        }
        user.FinishedStageCount = DB.GetInt("FinishedStageCount");
        if (DB.HasKey("DisplayName"))
        {
            user.DisplayName = DB.GetString("DisplayName");
        }
        if (DB.HasKey("DailyGetRewardDay"))
        {
            user.DailyGetRewardDay = DB.GetInt("DailyGetRewardDay");
        }
        user.DailyRewardedDay = DB.GetInt("DailyRewardedDay");
        user.StageFTUEFinished = DB.GetInt("StageFTUEFinished");
        GlobalVars.UseMusic = !DB.HasKey("Music") || DB.GetInt("Music") == 1;
        GlobalVars.UseSFX = !DB.HasKey("SFX") || DB.GetInt("SFX") == 1;
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();
        CameraEffectManager.Singleton.Update();
        // The fly effects start with the map (UILogin.EnterGame), the HUD at loading step 6.
        if (FlyEffectManager.Singleton != null)
        {
            FlyEffectManager.Singleton.Update();
        }
        if (HudManager.Instance != null)
        {
            HudManager.Instance.Update();
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (FlyEffectManager.Singleton != null)
        {
            FlyEffectManager.Singleton.FixedUpdate();
        }
    }

    // The board root, made once and kept; it sits beside the fly panel (GameAnchorObject[1], see FlyEffectManager).
    public GameObject LoadGameArea()
    {
        if (m_gameArea == null)
        {
            m_gameArea = UnityEngine.Object.Instantiate(Resources.Load("StartObjects/GameArea")) as GameObject;
            m_gameArea.name = "GameArea";
            m_gameArea.transform.parent = UIWindowManager.Singleton.GameAnchorObject[1].transform;
            m_gameArea.transform.localPosition = Vector3.zero;
            m_gameArea.transform.localScale = Vector3.one;
            ClipRoot = GameObject.Find("NGUIRootGameArea/ClipRoot");
        }
        return m_gameArea;
    }
}
